// Stand-in for P42.Utils and PanCardView: only what the app calls (ImagesExtension: Contains on a string[]; OffersService: AddRange on a collection).
namespace P42.Utils
{
    public static class ArrayExtensions
    {
        public static bool Contains<T>(this T[] array, T item) => array != null && System.Array.IndexOf(array, item) >= 0;

        // OffersService appends offers to the shown collection in small batches.
        public static void AddRange<T>(this System.Collections.Generic.ICollection<T> collection, System.Collections.Generic.IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }
    }
}

namespace PanCardView.Extensions
{
    // LightInfoPopUpViewModel.cs imports this namespace without using a type from it.
    internal static class NamespaceMarker { }
}
