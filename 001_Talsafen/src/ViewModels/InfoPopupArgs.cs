/*
 * Bundles the title, message, button texts, commands and radio choices of an info popup.
 * New_NavigationParameters stores an instance under "infoPopup", which InfoPopupViewModel reads
 * when it initializes.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace Talsafen.ViewModels
{
    public class InfoPopupArgs : INotifyPropertyChanged
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string SubmitText { get; private set; }
        public Command<object> SubmitCommand { get; private set; }
        public string CancelText { get; private set; }
        public Command<object> CancelCommand { get; private set; }
        public TextAlignment TextAlignmentProperty { get; private set; }
        public List<CheckedData> RadioButtons { get; private set; }
        public Command<object> BackgroundClickedCommand { get; private set; }

        /// <summary>
        /// Caller actions take precedence over the default actions. A button's command is built
        /// only when that button has text.
        /// </summary>
        public InfoPopupArgs(   string title,
                                string message,
                                string submitText,
                                Action<object> submitAction,
                                string cancelText = null,
                                Action<object> cancelAction = null,
                                List<CheckedData> radioButtons = null,
                                Action<CheckedData> checkedAction = null,
                                TextAlignment textAlignment = TextAlignment.Center,
                                Action<object> backgroundClickedAction = null,
                                Action<object> defaultSubmitAction = null,
                                Action<object> defaultCancelAction = null)
        {
            Title = title;
            // Each "{NewLine}" placeholder becomes a platform line break. A null message stays
            // null.
            Message = message?.Replace("{NewLine}", Environment.NewLine);
            TextAlignmentProperty = textAlignment;
            // With empty submit text, both SubmitText and SubmitCommand stay null. With text but
            // no action of either kind, only the text is set.
            if (!string.IsNullOrEmpty(submitText))
            {
                SubmitText = submitText;
                if (submitAction != null)
                {
                    SubmitCommand = new Command<object>(submitAction);
                }
                else if (defaultSubmitAction != null)
                {
                    SubmitCommand = new Command<object>(defaultSubmitAction);
                }
            }

            if (!string.IsNullOrEmpty(cancelText))
            {
                CancelText = cancelText;
                if (cancelAction != null)
                {
                    CancelCommand = new Command<object>(cancelAction);
                }
                else if (defaultCancelAction != null)
                {
                    CancelCommand = new Command<object>(defaultCancelAction);
                }
            }

            // When this action is absent, BackgroundClickedCommand stays null.
            if (backgroundClickedAction != null)
            {
                BackgroundClickedCommand = new Command<object>(backgroundClickedAction);
            }

            // CheckedAction is set through the type name, so it is static and shared by all
            // CheckedData items. Every construction overwrites it, and clearing it stops a
            // previous popup's handler from firing here. When the handler is cleared, RadioButtons
            // stays null.
            if (radioButtons == null || radioButtons.Count == 0 || checkedAction == null)
            {
                CheckedData.CheckedAction = null;
            }
            else
            {
                RadioButtons = radioButtons;
                CheckedData.CheckedAction = new Command<CheckedData>(checkedAction);
            }
        }

        /// <summary>
        /// The default submit and cancel actions are not forwarded, so buttons get commands only
        /// from submitAction and cancelAction.
        /// </summary>
        public static NavigationParameters New_NavigationParameters(string title = null, string message = null, string submitText = null, Action<object> submitAction = null, string cancelText = null, Action<object> cancelAction = null, List<CheckedData> radioButtons =null, Action<CheckedData> checkedAction = null, TextAlignment textAlignment = TextAlignment.Center, Action<object> backgroundClickedAction = null)
        {
            return new NavigationParameters
            {
                {
                    "infoPopup", new InfoPopupArgs(title, message, submitText, submitAction, cancelText, cancelAction, radioButtons, checkedAction, textAlignment, backgroundClickedAction)
                }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
