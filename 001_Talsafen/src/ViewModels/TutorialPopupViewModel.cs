/*
 * Drives a four-page tutorial popup whose current page changes through the next and previous
 * commands or through the view setting CurrentEntry. TutorialIndex and CurrentEntry are kept in
 * step with each other. Closing stores the tutorialShown preference and navigates back.
 */
using System.Collections.Generic;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Xamarin.Essentials.Interfaces;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// The four-page tutorial; closing it marks it as seen.
    /// </summary>
    public class TutorialPopupViewModel : ViewModelBase
    {
        readonly IPreferences _preferences;

        public TutorialPopupViewModel(INavigationService navigationService,
                                      IPageDialogService pageDialogService,
                                      IDeviceService deviceService,
                                      IAnalyticsService analyticsService,
                                      IPreferences preferences)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _preferences = preferences;
            TutorialEntries = new List<TutorialEntry>
            {
                new TutorialEntry { Image = "tutorial_1", Text = Strings.TutorialText1 },
                new TutorialEntry { Image = "tutorial_2", Text = Strings.TutorialText2 },
                new TutorialEntry { Image = "tutorial_3", Text = Strings.TutorialText3 },
                new TutorialEntry { Image = "tutorial_4", Text = Strings.TutorialText4 }
            };
            // Set through the field, so the first page shows with index 0 without running the
            // setter pair.
            _currentEntry = TutorialEntries[0];

            // There is no bounds check here, because the index setter ignores out-of-range values.
            // Next on the last page and Previous on the first therefore do nothing.
            NextCommand = new DelegateCommand(() => TutorialIndex++);
            PreviousCommand = new DelegateCommand(() => TutorialIndex--);
            CloseCommand = new DelegateCommand(async () =>
            {
                _preferences.Set("tutorialShown", true);
                await NavigationService.GoBackAsync();
            });
        }

        public List<TutorialEntry> TutorialEntries { get; }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand PreviousCommand { get; }
        public DelegateCommand CloseCommand { get; }

        int _tutorialIndex;
        public int TutorialIndex
        {
            get => _tutorialIndex;
            set
            {
                if (value < 0 || value >= TutorialEntries.Count)
                    return;
                // The two setters call each other, and the loop ends because SetProperty returns
                // false for an unchanged value. Setting CurrentEntry to the third entry sets
                // TutorialIndex to 2, which sets CurrentEntry to that same entry and stops.
                if (SetProperty(ref _tutorialIndex, value))
                    CurrentEntry = TutorialEntries[value];
            }
        }

        TutorialEntry _currentEntry;
        public TutorialEntry CurrentEntry
        {
            get => _currentEntry;
            set
            {
                if (value == null || !SetProperty(ref _currentEntry, value))
                    return;
                // An entry that is not in the list gives IndexOf -1, which the index setter
                // rejects. The index then keeps its old value while CurrentEntry has changed.
                TutorialIndex = TutorialEntries.IndexOf(value);
            }
        }
    }
}
