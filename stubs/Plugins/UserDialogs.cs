// Stand-in for Acr.UserDialogs: loading state, toasts and open confirms/prompts are held in UserDialogsStandIn for the device to show and answer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Acr.UserDialogs
{
    public enum ToastPosition { Bottom }

    public class ToastConfig
    {
        public ToastConfig(string message) => Message = message;
        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public ToastPosition Position { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }
        public System.Drawing.Color? MessageTextColor { get; set; }
        public string Icon { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsCancellable { get; set; } = true;
        public int? MaxLength { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<PromptResult> OnAction { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text) { Ok = ok; Text = text; }
        public bool Ok { get; }
        public string Text { get; }
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        void Toast(ToastConfig config);
        void Toast(string message);
        void Confirm(ConfirmConfig config);
        void Prompt(PromptConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsStandIn();
        public static object Activity { get; private set; }
        public static void Init(object activity) => Activity = activity;
    }

    // An open confirm or prompt, waiting for the user's answer.
    public class PendingDialog
    {
        internal Action<bool, string> Callback;
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public string OkText { get; internal set; }
        public string CancelText { get; internal set; }
        public bool IsPrompt { get; internal set; }
        public bool IsCancellable { get; internal set; } = true;
        public int? MaxLength { get; internal set; }
    }

    public class UserDialogsStandIn : IUserDialogs
    {
        readonly object _lock = new object();
        readonly List<PendingDialog> _pending = new List<PendingDialog>();
        readonly List<ToastConfig> _toasts = new List<ToastConfig>();
        DateTime _lastToastAt;

        public event Action Changed;

        public bool IsLoading { get; private set; }
        public string LoadingTitle { get; private set; }
        public ToastConfig LastToast { get { lock (_lock) return _toasts.LastOrDefault(); } }
        // The toast still on screen (its Duration has not run out), or null.
        public ToastConfig CurrentToast { get { var t = LastToast; return t != null && DateTime.UtcNow - _lastToastAt < t.Duration ? t : null; } }
        public IReadOnlyList<PendingDialog> PendingDialogs { get { lock (_lock) return _pending.ToList(); } }
        public PendingDialog Pending { get { lock (_lock) return _pending.FirstOrDefault(); } }

        /// <summary>
        /// Only IsLoading and LoadingTitle change and Changed is raised; no progress dialog is
        /// drawn here, unlike Acr.UserDialogs, which shows a native loading dialog.
        /// </summary>
        public void ShowLoading(string title = null) { IsLoading = true; LoadingTitle = title; Changed?.Invoke(); }
        public void HideLoading() { IsLoading = false; LoadingTitle = null; Changed?.Invoke(); }

        public void Toast(ToastConfig config)
        {
            lock (_lock) { _toasts.Add(config); _lastToastAt = DateTime.UtcNow; }
        }

        public void Toast(string message) => Toast(new ToastConfig(message));

        /// <summary>
        /// No native dialog opens here, unlike Acr.UserDialogs. The confirm waits in the pending
        /// list, and OnAction runs only when Answer is given one of its button texts.
        /// </summary>
        public void Confirm(ConfirmConfig config) => Open(new PendingDialog
        {
            Title = config.Title, Message = config.Message, OkText = config.OkText, CancelText = config.CancelText,
            Callback = (ok, text) => config.OnAction?.Invoke(ok)
        });

        public void Prompt(PromptConfig config) => Open(new PendingDialog
        {
            Title = config.Title, Message = config.Message, OkText = config.OkText, CancelText = config.IsCancellable ? config.CancelText : null,
            IsPrompt = true, IsCancellable = config.IsCancellable, MaxLength = config.MaxLength,
            Callback = (ok, text) => config.OnAction?.Invoke(new PromptResult(ok, text))
        });

        void Open(PendingDialog dialog)
        {
            lock (_lock) _pending.Add(dialog);
        }

        // Answers the oldest open dialog by its button text (OkText or CancelText); a prompt also takes the typed text.
        public bool Answer(string buttonText, string text = null)
        {
            PendingDialog dialog;
            bool ok;
            lock (_lock)
            {
                dialog = _pending.FirstOrDefault();
                if (dialog == null) return false;
                ok = Same(buttonText, dialog.OkText);
                if (!ok && (!dialog.IsCancellable || !Same(buttonText, dialog.CancelText))) return false;
                _pending.Remove(dialog);
            }
            // Acr.UserDialogs limits the prompt's input field to MaxLength as the user types. Here
            // a longer answer is cut afterwards: 12 characters with MaxLength 10 keep the first
            // 10.
            if (dialog.MaxLength > 0 && text?.Length > dialog.MaxLength) text = text.Substring(0, dialog.MaxLength.Value);
            dialog.Callback(ok, text ?? "");
            return true;
        }

        static bool Same(string a, string b) => b != null && string.Equals(a?.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}

namespace Acr.UserDialogs.Infrastructure
{
    public static class Log
    {
        public static void Debug(string category, string message) => System.Diagnostics.Debug.WriteLine($"[{category}] {message}");
    }
}
