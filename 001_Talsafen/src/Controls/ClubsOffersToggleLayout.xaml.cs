/*
 * Makes three toggle buttons act as one exclusive tab selector that switches between a clubs panel
 * and an offers panel. Each handler either selects its own tab, switching the other buttons off
 * and setting panel visibility, or turns its button back on when it is switched off while no other
 * is on. The clubs and restricted-offers tabs need a logged-in user. Otherwise a popup is shown
 * and the selection falls back to offers through OnOffersToggled.
 */
using Talsafen.Helpers;
using Talsafen.Services;
using Xamarin.Forms;

namespace Talsafen.Controls
{
    public partial class ClubsOffersToggleLayout : StackLayout
    {
        private IUserService _userService;

        public ClubsOffersToggleLayout(IUserService userService)
        {
            InitializeComponent();
            _userService = userService;
            OffersToggleButton.IsToggled = true;
        }

        public void OnClubsButtonToggled(object sender, ToggledEventArgs args)
        {
            if (args.Value)
            {
                if (!_userService.IsLoggedIn)
                {
                    // For a guest, the popup is shown and offers is reselected, so the clubs panel
                    // never appears.
                    _userService.ShowPopUpOnNotLoggedIn(false);
                    OnOffersToggled();
                    return;
                }

                ClubsToggleButton.IsToggled = true;
                OffersToggleButton.IsToggled = false;
                RestrictedOffersToggleButton.IsToggled = false;

                ClubsStack.IsVisible = true;
                OffersWithHeader.IsVisible = false;

            }
            else
            {
                // Switching off the active tab directly would leave none selected, so it is turned
                // back on. When another tab took over, that tab is already on and nothing changes.
                if(!OffersToggleButton.IsToggled && !RestrictedOffersToggleButton.IsToggled)
                    ClubsToggleButton.IsToggled = true;
            }
        }

        public void OnOffersButtonToggled(object sender, ToggledEventArgs args)
        {
            if (args.Value)
            {
                OnOffersToggled();
            }
            else
            { 
                if(!ClubsToggleButton.IsToggled && !RestrictedOffersToggleButton.IsToggled)
                {
                    OffersToggleButton.IsToggled = true;
                    OffersWithHeader.IsVisible = true;
                }
            }
        }

        public void OnRestrictedOffersButtonToggled(object sender, ToggledEventArgs args)
        {
            if (args.Value)
            {
                if (!_userService.IsLoggedIn)
                {
                    _userService.ShowPopUpOnNotLoggedIn(false);
                    OnOffersToggled();
                    return;
                }

                // Restricted offers uses the same offers panel as the plain offers tab. Only the
                // button states differ.
                ClubsToggleButton.IsToggled = false;
                OffersToggleButton.IsToggled = false;
                RestrictedOffersToggleButton.IsToggled = true;

                ClubsStack.IsVisible = false;
                OffersWithHeader.IsVisible = true;
            }
            else
            {
                // Same rule as for clubs: at least one tab must stay on.
                if (!OffersToggleButton.IsToggled && !ClubsToggleButton.IsToggled)
                    RestrictedOffersToggleButton.IsToggled = true;
            }
        }

        /// <summary>
        /// Shared fallback that selects offers, switches off the other two buttons and hides the
        /// clubs panel.
        /// </summary>
        public void OnOffersToggled()
        {
            ClubsToggleButton.IsToggled = false;
            OffersToggleButton.IsToggled = true;
            RestrictedOffersToggleButton.IsToggled = false;

            ClubsStack.IsVisible = false;
            OffersWithHeader.IsVisible = true;


        }
    }
}
