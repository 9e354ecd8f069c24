/*
 * Integer gender codes: zero for unknown, one for female and two for male.
 */
namespace Talsafen.Helpers {
  public static class GenderId {
    public const int UNKNOWN = 0;
    public const int FEMALE = 1;
    public const int MALE = 2;
  }
}
