/*
 * Shared app constants. DEFAULT_API equals the "default" key that
 * INetworkManager.AddApiConfiguration uses when no key is given.
 */
namespace Talsafen.Helpers {
  public static class AppConstant {
    internal const int DIGIT_GROUP_SIZE = 4;
    public const string DEFAULT_API = "default";
    public const string LAST_LOCATION_PERMISSION_REQUEST = "LastLocationPermissionRequest";
    public const string LABEL_ALL_LOCATIONS = "All locations";
    public const double MAX_OFFER_DISTANCE = 100000.0;
  }
}
