/*
 * Adds up the element's X and Y with those of each VisualElement ancestor, giving its position
 * relative to the outermost one. It stops at the first parent that is not a VisualElement and
 * ignores translation.
 */
using Xamarin.Forms;

namespace Talsafen.Extensions
{
    public static class VisualElementExtensions
    {
        public static Point GetScreenCoords(this VisualElement view)
        {
            var point = new Point(view.X, view.Y);

            while (true)
            {
                var parent = view.Parent as VisualElement;
                if (parent == null)
                    break;

                point = point.Offset(parent.X, parent.Y);
                view = parent;
            }

            return point;
        }
    }
}
