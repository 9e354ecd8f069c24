namespace Talsafen.Logging
{
    /// <summary>
    /// Logger Interface.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs to the debug channel.
        /// </summary>
        /// <param name="format">The string to Log.</param>
        /// <param name="args"></param>
        void Debug(string format, params object[] args);

        /// <summary>
        /// Writes to the Warning Channel.
        /// </summary>
        /// <param name="format">The string to Log.</param>
        /// <param name="args"></param>
        void Warn(string format, params object[] args);

        /// <summary>
        /// Writes to the error channel.
        /// </summary>
        /// <param name="format">The string to Log.</param>
        /// <param name="args"></param>
        void Error(string format, params object[] args);
    }
}
