// Stand-in for P42.Utils and PanCardView: only what the app's imports need (ImagesExtension calls Contains on a string[]).
namespace P42.Utils
{
    public static class ArrayExtensions
    {
        public static bool Contains<T>(this T[] array, T item) => array != null && System.Array.IndexOf(array, item) >= 0;
    }
}

namespace PanCardView.Extensions
{
    // LightInfoPopUpViewModel.cs imports this namespace without using a type from it.
    internal static class NamespaceMarker { }
}
