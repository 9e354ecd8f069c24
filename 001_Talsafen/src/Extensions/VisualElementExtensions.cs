using Xamarin.Forms;

namespace Talsafen.Extensions
{
    public static class VisualElementExtensions
    {
        /// <summary>
        /// Adds up the X and Y of each ancestor. This gives the position relative to the root
        /// element, not device screen pixels, and scroll offsets are not subtracted.
        /// </summary>
        public static Point GetScreenCoords(this VisualElement view)
        {
            var x = view.X;
            var y = view.Y;
            var point = new Point(x, y);

            while (true)
            {
                var parent = view.Parent as VisualElement;
                if (parent == null)
                    break;

                var px = parent.X;
                var py = parent.Y;
                point = point.Offset(px, py);
                view = parent;
            }

            return point;
        }
    }
}
