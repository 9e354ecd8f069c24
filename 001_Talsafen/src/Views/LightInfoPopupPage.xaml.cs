using Talsafen.Controls;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    [XamlFilePath("Views/LightInfoPopupPage.xaml")]
    public partial class LightInfoPopupPage : PopupPage
    {
        public LightInfoPopupPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            for (int i = 0; i < EntryStack.Children.Count; i++)
            {
                if (EntryStack.Children[i] is FloatingPlaceholderEntry entry)
                {
                    // Only the stack's last child gets Done and the submit command; if that child
                    // isn't an entry, no field does.
                    if (i < EntryStack.Children.Count - 1)
                    {
                        entry.NextFocus = EntryStack.Children[i + 1];
                    }
                    else
                    {
                        entry.ReturnType = ReturnType.Done;
                        // Binds to the BindingContext current at appearing; a context assigned
                        // later is only picked up when the page appears again.
                        entry.SetBinding(FloatingPlaceholderEntry.ReturnCommandProperty, new Binding("SubmitCommand", BindingMode.Default, source: BindingContext));
                    }
                }
            }
        }
    }
}
