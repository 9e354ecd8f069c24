/*
 * Lays out one offer from its binding context: an image sized by ImageHeight, a bold description,
 * the expiry text, and a clip button that shows only when MustClip is true. The button's command
 * comes from this view's own ClipCommand, while its parameter is the offer itself. A single
 * command set by the parent can therefore serve every cell.
 */
using System.Windows.Input;
using Talsafen.Extensions;
using Talsafen.Resx;
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// One offer (an IOffer binding context): image, description, expiry, and a clip button that
    /// runs ClipCommand with the offer.
    /// </summary>
    public class OfferCell : ContentView
    {
        public static readonly BindableProperty ClipCommandProperty = BindableProperty.Create(nameof(ClipCommand), typeof(ICommand), typeof(OfferCell));

        public OfferCell()
        {
            var image = new Image { Aspect = Aspect.AspectFit };
            image.SetBinding(Image.SourceProperty, nameof(IOffer.ImageUrl));
            // The height request comes from the offer, so cells differ in height, and AspectFit
            // scales each image to fit inside it.
            image.SetBinding(HeightRequestProperty, nameof(IOffer.ImageHeight));
            var description = new Label { FontAttributes = FontAttributes.Bold, TextColor = Colors.OfferLabelTextColor.ToColor() };
            description.SetBinding(Label.TextProperty, nameof(IOffer.Description));
            var expires = new Label { FontSize = 12, TextColor = Colors.OfferLabelTextColor.ToColor() };
            // ExpirationDate is bound as-is, with no format string.
            expires.SetBinding(Label.TextProperty, nameof(IOffer.ExpirationDate));
            var clip = new Button();
            clip.SetBinding(Button.TextProperty, nameof(IOffer.ClipButtonText));
            clip.SetBinding(IsVisibleProperty, nameof(IOffer.MustClip));
            // With source: this, the binding reads ClipCommand on this cell rather than on the
            // offer in BindingContext.
            clip.SetBinding(Button.CommandProperty, new Binding(nameof(ClipCommand), source: this));
            // The "." path binds the whole binding context, so the command receives the offer
            // object.
            clip.SetBinding(Button.CommandParameterProperty, ".");
            Content = new Frame
            {
                HasShadow = false,
                Padding = 8,
                Margin = 5,
                BorderColor = Colors.OffersBorderColor.ToColor(),
                Content = new StackLayout { Spacing = 4, Children = { image, description, expires, clip } }
            };
        }

        public ICommand ClipCommand { get => (ICommand)GetValue(ClipCommandProperty); set => SetValue(ClipCommandProperty, value); }
    }
}
