/*
 * Adapts a Prism ILoggerFacade to an ILogger with format-string methods. Each method formats its
 * arguments with String.Format and forwards the text to the wrapped facade with a fixed category
 * and priority: Debug/Low, Warn/Medium or Exception/High. Any exception from formatting or logging
 * is caught and discarded, so a bad format string or a failing facade does not reach the caller.
 */
using System;
using System.Diagnostics;
using Prism.Logging;

namespace Talsafen.Logging
{
    public class Logger : ILogger
    {
        ILoggerFacade _debugLogger;

        public Logger(ILoggerFacade loggerFacade)
        {
            _debugLogger = loggerFacade;
        }

        public void Debug(string format, params object[] args)
        {
            try
            {
                _debugLogger.Log(String.Format(format, args), Category.Debug, Priority.Low);
            }
            catch(Exception) {}
        }

        public void Warn(string format, params object[] args)
        {
            try
            {
                _debugLogger.Log(String.Format(format, args), Category.Warn, Priority.Medium);
            }
            catch (Exception) { }
        }

        public void Error(string format, params object[] args)
        {
            try
            {
                _debugLogger.Log(String.Format(format, args), Category.Exception, Priority.High);
            }
            catch(Exception) {}
        }
    }
}
