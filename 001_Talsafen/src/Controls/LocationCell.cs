/*
 * Builds one list row in code as three stacked labels, bound by member name to the row's
 * ILocation. They show the name in bold, the full address, and the distance with one decimal; for
 * example, 3.456 shows as "3.5 mi".
 */
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Resx;
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// List row of a store (an ILocation binding context): name, address and distance.
    /// </summary>
    public class LocationCell : ViewCell
    {
        public LocationCell()
        {
            // One colour, converted once from its resource text and shared by all three labels.
            var color = Colors.LocationsCellLabelTextColor.ToColor();
            var name = new Label { FontAttributes = FontAttributes.Bold, TextColor = color };
            name.SetBinding(Label.TextProperty, nameof(ILocation.Name));
            var address = new Label { FontSize = 12, TextColor = color };
            address.SetBinding(Label.TextProperty, nameof(ILocation.FullAddress));
            var distance = new Label { FontSize = 12, TextColor = color };
            distance.SetBinding(Label.TextProperty, nameof(ILocation.Distance), stringFormat: "{0:0.0} mi");
            View = new StackLayout { Padding = new Thickness(15, 10), Spacing = 2, Children = { name, address, distance } };
        }
    }
}
