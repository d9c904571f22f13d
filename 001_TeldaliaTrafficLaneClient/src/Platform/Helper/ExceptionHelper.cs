/*
 * Writes an exception's type, message and stack trace as one error entry to the NLog logger named
 * Exceptions.
 */
using System;
using NLog;

namespace Teldalia.TrafficLane.Client.Platform.Helper
{
    public static class ExceptionHelper
    {
        private const string LoggerName = "Exceptions";

        private static readonly ILogger Logger = LogManager.GetLogger(LoggerName);

        public static void WriteErrorLog(Exception exception)
        {
            Logger.Error($"[{exception.GetType()}] {exception.Message}{Environment.NewLine}{exception.StackTrace}");
        }
    }
}
