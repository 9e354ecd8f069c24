/*
 * Declares crash logging members. The two handler methods match the delegate shapes of the
 * AppDomain unhandled exception event and the TaskScheduler unobserved task exception event, so
 * they can be subscribed to those events directly.
 */
using System;
using System.Threading.Tasks;
using Talsafen.Exceptions;

namespace Talsafen.Exceptions
{
	public interface ICrashLog {
		bool DevNotificationsEnabled {get;set;}
		void LogUnhandledException(object ExceptionObject, string senderId);
		void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs);
		void NotifyCrashLogsExist(bool calledWhileUiIsBusy);
		void TaskSchedulerOnUnobservedTaskException(
						object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs);
	}
}
