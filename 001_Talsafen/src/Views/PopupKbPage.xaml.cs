using Talsafen.Controls;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    public partial class PopupKbPage : PopupPage
    {
        public PopupKbPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Cleared at the first entry, so only that one takes focus.
            bool acceptInput = true;
            for (var i = 0; i < EntryStack.Children.Count; i++)
            {
                var entry = EntryStack.Children[i] as FloatingPlaceholderEntry;
                if (entry == null)
                    continue;

                if (acceptInput)
                {
                    acceptInput = false;
                    entry.SetFocus();
                }
                if (i < EntryStack.Children.Count - 1)
                {
                    // The next child is passed as it is and need not be an entry.
                    entry.NextFocus = EntryStack.Children[i + 1];
                } else
                {
                    entry.ReturnType = ReturnType.Done;
                    // The explicit source fixes the binding to the page's BindingContext as it
                    // stands now, so Args.SubmitCommand resolves against that object.
                    entry.SetBinding(FloatingPlaceholderEntry.ReturnCommandProperty, new Binding("Args.SubmitCommand", BindingMode.Default, null, null, null, BindingContext));
                }
            }
        }
    }

}
