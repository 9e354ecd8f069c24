/*
 * Shows a configurable popup. Callers build a PopUpArgs and pass it under the "popup" navigation
 * key, and InitializeAsync fills in its message tags and missing commands before publishing it
 * through Args. Any button left without a command navigates back, and a background tap falls back
 * to the cancel command. ReplaceTags is static and reads the user service stored by the most
 * recently built view model, so it can be called without an instance. Radio selection goes through
 * a static callback on CheckedData, which each new PopUpArgs replaces or clears.
 */
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Talsafen.ViewModels
{
    public class PopupViewModel : ViewModelBase, IInitializeAsync
    {

        /// <summary>
        /// The user service is static for ReplaceTags; each popup's back command uses its own
        /// navigation service.
        /// </summary>
        private static IUserService _userService;
        /// <summary>
        /// Ignores its parameter and navigates back without awaiting the result; it is shared by
        /// every button left without a command.
        /// </summary>
        private Command<object> _defaultGoBackCommand;
        private PopUpArgs _args;
        public PopupViewModel(IUserService userService, INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IAnalyticsService analyticsService)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {

            // The back command captures this popup's navigation service; ReplaceTags also depends
            // on this having run.
            _defaultGoBackCommand = new Command<object>((obj) =>
            {
                navigationService.GoBackAsync();
            });
            _userService = userService;
        }

        public PopUpArgs Args
        {
            get { return _args; }
            set
            {
                // PopUpArgs has no Equals override, so this is a reference check: assigning the
                // same instance again raises no change notification.
                if (Equals(_args, value))
                {
                    return;
                }

                _args = value;
                OnPropertyChanged(nameof(Args));
            }
        }

        public Task InitializeAsync(INavigationParameters parameters)
        {
            // A missing "popup" entry leads to the exception below, so this page cannot open
            // without arguments.
            if (parameters.TryGetValue("popup", out PopUpArgs args))
            {
                // The args object is changed in place, so the caller's own instance also sees the
                // replaced message and the defaulted commands.
                args.Message = ReplaceTags(args.Message);
                if (args.SubmitCommand == null)
                {
                    args.SubmitCommand = _defaultGoBackCommand;
                }
                if (args.CancelCommand == null)
                {
                    args.CancelCommand = _defaultGoBackCommand;
                }

                // This runs after the cancel default, so the background command is never null, and
                // a background tap acts like cancel unless a background action was given.
                if(args.BackgroundClickedCommand == null)
                {
                    args.BackgroundClickedCommand = args.CancelCommand;
                }

                if(args.BottomLinkCommand == null)
                {
                    args.BottomLinkCommand = _defaultGoBackCommand;
                }

                Args = args;
            }
            else
            {
                throw new Exception("PopupViewModel was opened with out PopupArgs");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Null or empty input gives an empty string; otherwise each tag is replaced in turn, and
        /// unknown tags are left as they are.
        /// </summary>
        public static string ReplaceTags(string msg, string phoneToUse = null)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return "";
            }
            // Passing an empty string rather than null skips the user lookup and removes the
            // {phone} tag.
            if (phoneToUse == null)
            {
                phoneToUse = _userService.Mobile;
            }
            // The phone is converted with ToInt64 and put through a custom numeric pattern, so a
            // value of 5551234567 becomes (555) 123-4567.
            return msg.Replace("{newLine}", Environment.NewLine)
                    .Replace("{programName}", Settings.ProgramDisplayName)
                    .Replace("{phone}", string.IsNullOrEmpty(phoneToUse) ? "" : String.Format("{0:(###) ###-####}", phoneToUse.ToInt64()))
                    .Replace("{contactUsPhone}", Strings.SettingsContactUsToChangeInfoNumber);
        }
    }
    public class PopUpArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public TextAlignment TextAlignmentProperty { get; set; } = TextAlignment.Center;

        public string SubmitText { get; set; }
        public Command<object> SubmitCommand { get; set; }

        public string CancelText { get; set; }
        public Command<object> CancelCommand { get; set; }
        public List<CheckedData> RadioButtons { get; set; }
        public ObservableCollection<EnrollmentField> InputFields { get; set; }
        public Command BackgroundClickedCommand { get; set; }
        public string BottomLinkText { get; set; }
        public Command<object> BottomLinkCommand { get; set; }

        public PopUpArgs(
            string title = null,
            string message = null,
            string submitText = null,
            Action<object> submitAction = null,
            string cancelText = null,
            Action<object> cancelAction = null,
            List<CheckedData> radioButtons = null,
            Action<CheckedData> checkedAction = null,
            ObservableCollection<EnrollmentField> inputFields = null,
            string bottomLinkText = null,
            Action<object> bottomLinkAction = null,
            Action<object> backgroundClickedAction = null)
        {
            Title = title;            
            // The {textAlignmentStart} marker is a flag, not text: it switches the message to
            // start alignment and is removed wherever it occurs.
            if(message != null && message.Contains("{textAlignmentStart}"))
            {
                TextAlignmentProperty = TextAlignment.Start;
                message = message.Replace("{textAlignmentStart}", "");
            }
            Message = message;
            // A command is created only when its text is non-empty and an action is given; an
            // action without text is dropped, and a null command becomes go-back in
            // InitializeAsync.
            if (!string.IsNullOrEmpty(submitText))
            {
                SubmitText = submitText;
                if(submitAction != null)
                {
                    SubmitCommand = new Command<object>(submitAction);
                }
            }
            if (!string.IsNullOrEmpty(cancelText))
            {
                CancelText = cancelText;
                if(cancelAction != null)
                {
                    CancelCommand = new Command<object>(cancelAction);
                }
            }

            if(backgroundClickedAction != null)
            {
                BackgroundClickedCommand = new Command(backgroundClickedAction);
            }

            if (!string.IsNullOrEmpty(bottomLinkText))
            {
                BottomLinkText = bottomLinkText;
                if (bottomLinkAction != null)
                {
                    BottomLinkCommand = new Command<object>(bottomLinkAction);
                }
            }

            // CheckedAction is static, so every new PopUpArgs replaces or clears the callback for
            // all CheckedData items, even those of a popup already shown; RadioButtons stays null
            // unless both a non-empty list and an action are given.
            if (radioButtons == null || radioButtons.Count == 0 || checkedAction == null)
            {
                CheckedData.CheckedAction = null;
            }
            else
            {
                RadioButtons = radioButtons;
                CheckedData.CheckedAction = new Command<CheckedData>(checkedAction);
            }
            InputFields = inputFields;
        }       
    }   

    public class CheckedData
    {
        public static Command<CheckedData> CheckedAction;
        public string Name { get; private set; }
        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // The callback fires only on a change to true; unchecking, or setting the same
                // value, runs nothing.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    if (value && CheckedAction != null)
                    {
                        CheckedAction.Execute(this);
                    }
                }
            }
        }
        public int Tag { get; private set; }

        /// <summary>
        /// Bypasses both the change check and the callback, and no change notification is raised.
        /// </summary>
        public void SetCheckedWithNoExecution(bool value)
        {
            _isChecked = value;
        }

        public CheckedData(string name, bool isChecked, int tag)
        {
            Name = name;
            // The field is set directly, so items built with isChecked true do not run the
            // callback.
            _isChecked = isChecked;
            Tag = tag;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
