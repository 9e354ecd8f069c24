/*
 * The two clip action values, add and remove; IKickbackApi.UpdateClips takes its clipAction as a
 * string.
 */
namespace Talsafen.Helpers {
  public static class ClipAction {
    public const string ADD = "add";
    public const string REMOVE = "remove";
  }
}
