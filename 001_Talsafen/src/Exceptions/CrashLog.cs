/*
 * Writes unhandled exceptions to text files in a CrashLogs folder under the documents directory.
 * Later, while developer notifications are on, it copies every stored log to the clipboard and
 * asks whether to delete them. The two event handlers feed LogUnhandledException, which needs no
 * injected dependency. NotifyCrashLogsExist relies on the static fields set by the constructor, so
 * a CrashLog must be constructed before it can show anything.
 */
using Acr.UserDialogs;
using Prism.Services;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace Talsafen.Exceptions
{
    public class CrashLog : ICrashLog
    {
        static string _crashLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CrashLogs");

        static string _crashLogName = "CrashLog_" + AppInfo.Name.Replace(" ", "_");

        /// <summary>
        /// These are static, so every instance shares the dependencies from the most recently
        /// constructed CrashLog, and they stay null until one is constructed.
        /// </summary>
        static IPreferences _preferences;
        static IUserDialogs _userDialogs;
        static IDeviceService _deviceService;

        public void TaskSchedulerOnUnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            LogUnhandledException(unobservedTaskExceptionEventArgs.Exception, "TaskScheduler");
        }
        public void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            LogUnhandledException(unhandledExceptionEventArgs.ExceptionObject, "CurrentDomain");
        }

       
        /// <summary>
        /// Builds a body that depends on the kind of exception, stamps it with local time and
        /// writes it to a new file. Any exception from the file steps is swallowed, so a crash
        /// handler does not add a second failure.
        /// </summary>
        public void LogUnhandledException(Object ExceptionObject, string senderId)
        {
            string crashLogFilePath;
            string contentText = "";
          
            // This check must come before the plain Exception check, because a
            // CodeFlowCrashException is also an Exception and would otherwise take the generic
            // branch.
            var codeFlowCrashException = ExceptionObject as CodeFlowCrashException;
            if (codeFlowCrashException != null)
            {
                contentText = string.Format("CodeFlowCrashException:\r\n{0} senderId : {1}\r\n{2}",
                                          codeFlowCrashException.ExceptionType, senderId, codeFlowCrashException.Message);
            }
            else
            {
                var exception = ExceptionObject as Exception;
                if (exception != null)
                {
                    // Only the first inner exception's message is included; deeper inner
                    // exceptions are left out.
                    contentText = "Unhandled Exception: senderId : " + senderId + "\r\n" +
                        exception.Message + "\r\n" +
                        (exception.InnerException == null ? "" : exception.InnerException.Message) + "\r\n\r\n" +
                        exception.StackTrace;
                }
                else
                {
                    contentText = "LogUnhandledException senderId : " + senderId + " with unknown ExceptionObject of type :" + ExceptionObject.GetType().ToString();
                }
            }

            contentText = string.Format("Time: {0}\r\n {1}", DateTime.Now, contentText);

            try
            {
                // CreateDirectory does nothing when the folder already exists, so the first crash
                // creates it.
                Directory.CreateDirectory(_crashLogPath);
                var filenames = Directory.GetFiles(_crashLogPath);
                // Keeps about five files by deleting the oldest one.
                Array.Sort(filenames, (a, b) => File.GetLastWriteTimeUtc(a).CompareTo(File.GetLastWriteTimeUtc(b)));
                // The files are sorted by oldest write time first. One deletion at five or more
                // files leaves at most four old logs plus the new one; with seven files present,
                // only one is removed per call.
                if (filenames.Length >= 5)
                {
                    File.Delete(filenames[0]);
                }

                // The name uses month, day and the 12-hour clock without AM or PM, for example
                // "_Mar-5_03-07". Two crashes in the same minute, or twelve hours apart on the
                // same day, produce the same name, so the seconds variant is tried once.
                crashLogFilePath = Path.Combine(_crashLogPath, _crashLogName + " " + DateTime.Now.ToString("_MMM-d_hh-mm") + ".txt");
                if (File.Exists(crashLogFilePath))
                {
                    crashLogFilePath = Path.Combine(_crashLogPath, _crashLogName + " " + DateTime.Now.ToString("_MMM-d_hh-mm-ss") + ".txt");
                }
                // If the seconds variant also exists, WriteAllText overwrites that file.
                File.WriteAllText(crashLogFilePath, contentText);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the static dependencies used by every instance.
        /// </summary>
        public CrashLog(IUserDialogs userDialogs, IPreferences preferences, IDeviceService deviceService)
        {
            _userDialogs   = userDialogs;
            _preferences   = preferences;
            _deviceService = deviceService;
        }


        /// <summary>
        /// Stored in preferences under a fixed key and defaulting to false, so prompts stay off
        /// until something sets it. Before a CrashLog is constructed, reads return false and writes
        /// are ignored.
        /// </summary>
        public bool DevNotificationsEnabled
        {
            get => _preferences == null ? false : _preferences.Get("DevNotificationsEnabled", false);
            set { if (_preferences != null) _preferences.Set("DevNotificationsEnabled", value); }
        }

        /// <summary>
        /// calledWhileUiIsBusy only appends a note about slow response to the dialog text.
        /// </summary>
        public void NotifyCrashLogsExist(bool calledWhileUiIsBusy)
        {
            try
            {
                // Each guard returns quietly, so a missing folder, notifications being off, or an
                // unset dependency all mean no prompt.
                if (!DevNotificationsEnabled || _userDialogs == null || _preferences == null || !Directory.Exists(_crashLogPath))
                    return;

                // The whole folder is read, not only the CrashLog files, so any other file placed
                // there is copied and later deleted too.
                var logs = Directory.GetFiles(_crashLogPath);
                if ( logs.Length == 0)
                    return;

                var allCrashLogs = "";
                foreach( var log in logs)
                {
                    // Joins every log, not only the latest.
                    allCrashLogs += "\r\n\r\n" + File.ReadAllText(log);
                }

                // The clipboard task is not awaited, so copying runs alongside the dialog being
                // posted.
                Clipboard.SetTextAsync(allCrashLogs);

                // The dialog is posted to the main thread, so this method returns before the user
                // answers, and the surrounding try/catch does not cover OnAction.
                _deviceService.BeginInvokeOnMainThread(() =>
                {
                    _userDialogs.Confirm(new ConfirmConfig()
                    {
                        Title = "Developer Notification:",
                        OkText = "Delete Logs",
                        CancelText = "CANCEL (notifications)   ",
                        Message = AppInfo.Name + " has crashed on previous occasion.\nLog was copied to ClipBoard.\nPaste it to some sharing App." +
                                (calledWhileUiIsBusy? "\n\n\n(this dialog is slow to respond as the app is still loading)" : ""),
                        OnAction = (result) =>
                        {
                            // OK deletes exactly the files captured in logs when the prompt was
                            // built. Cancel keeps the logs and turns notifications off, which
                            // stops the prompt on later calls.
                            if (result)
                            {
                                foreach(var file in logs)
                                {
                                    File.Delete(file);
                                }
                            }

                            else
                                DevNotificationsEnabled = false;
                        }
                    });
                });
            }
            catch (Exception)
            {
            }
        }
        
    }
}
