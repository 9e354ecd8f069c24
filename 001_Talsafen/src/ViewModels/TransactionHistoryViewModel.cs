/*
 * Builds the member's points history by merging the Issues and Redemptions records from the user
 * service into one list, newest first. The load runs each time the page becomes active, behind a
 * loading dialog. Setting Transactions re-announces the two flags that choose between the list and
 * the empty-state view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// The member's points history: points earned and spent, newest first.
    /// </summary>
    public class TransactionHistoryViewModel : ViewModelBase
    {
        readonly IUserService _userService;
        readonly IUserDialogs _userDialogs;

        public TransactionHistoryViewModel(INavigationService navigationService,
                                           IPageDialogService pageDialogService,
                                           IDeviceService deviceService,
                                           IAnalyticsService analyticsService,
                                           IUserService userService,
                                           IUserDialogs userDialogs)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _userService = userService;
            _userDialogs = userDialogs;
            Title = Strings.TransactionHistoryTitle;
        }

        List<ITransaction> _transactions;
        public List<ITransaction> Transactions
        {
            get => _transactions;
            set
            {
                // Both flags derive from the list, so they are re-announced only when the list
                // reference actually changes.
                if (SetProperty(ref _transactions, value))
                {
                    RaisePropertyChanged(nameof(ShowTransactions));
                    RaisePropertyChanged(nameof(NoTransactions));
                }
            }
        }

        /// <summary>
        /// While the list is null, before the first load, both ShowTransactions and NoTransactions
        /// are false, so neither view shows. An empty list shows the empty state.
        /// </summary>
        public bool ShowTransactions => Transactions?.Count > 0;
        public bool NoTransactions => Transactions != null && Transactions.Count == 0;

        public string NoTransactionsImage => "no_transactions";
        public string NoTransactionsTitle => Strings.NoTransactionsTitle;
        public string NoTransactionsText => Strings.NoTransactionsText;

        internal async Task LoadTransactions()
        {
            // A logged-out member gets an empty list, so the empty state shows without a service
            // call.
            if (!_userService.IsLoggedIn)
            {
                Transactions = new List<ITransaction>();
                return;
            }

            _userDialogs.ShowLoading();
            try
            {
                await _userService.GetTransactions();
                // Null Issues or Redemptions count as empty. The Cast gives the sequence the
                // ITransaction type, so Redemptions can be concatenated onto it. An issue dated
                // the 5th and a redemption dated the 7th end up with the redemption first.
                Transactions = (_userService.Issues ?? new List<Issue>()).Cast<ITransaction>()
                    .Concat(_userService.Redemptions ?? new List<Redemption>())
                    .OrderByDescending(t => t.DateTime)
                    .ToList();
            }
            finally
            {
                // In finally, so the dialog also closes when GetTransactions throws.
                _userDialogs.HideLoading();
            }
        }

        internal override void OnIsActive()
        {
            base.OnIsActive();
            // The load is started without awaiting, so the list is rebuilt on every activation.
            _ = LoadTransactions();
        }
    }
}
