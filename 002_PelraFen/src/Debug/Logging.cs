/*
 * Supplies logging entry points that do nothing: every logger request gets an empty NullLogger,
 * and each static log method has an empty body.
 */
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace PelraFen.Debug
{
    using NLog;

    public static class Logging
    {
        /// <summary>
        /// The name is ignored, and each call returns a new NullLogger, so every class that keeps
        /// one in a static field gets its own instance.
        /// </summary>
        public static NLog.Logger GetLogger(string name)
        {
            return new NullLogger();
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this and the other marked methods are left out
        /// of builds without the DEBUG symbol, and their arguments are not evaluated.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Initialise()
        {
        }

        [Conditional("DEBUG")]
        public static void LogInfo(string category, string message)
        {
        }

        [Conditional("DEBUG")]
        public static void LogInfo(string message)
        {
        }

        [Conditional("DEBUG")]
        public static void LogVerbose(string category, string message)
        {
        }

        [Conditional("DEBUG")]
        public static void LogVerbose(string message)
        {
        }

        [Conditional("DEBUG")]
        public static void LogError(string category, string message)
        {
        }

        [Conditional("DEBUG")]
        public static void LogError(string message)
        {
        }

        [Conditional("DEBUG")]
        public static void DoModelessDialog()
        {
        }

        public class NullLogger : Logger
        {
        }
    }
}
