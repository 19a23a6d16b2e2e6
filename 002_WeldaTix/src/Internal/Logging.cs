using UnityEngine;

namespace WeldaTix.Internal
{
    /// <summary>
    /// LogError always prints. LogErrorInternal always prints a fixed message without its argument.
    /// LogInternal and LogWarningInternal discard their input.
    /// </summary>
    internal class Logging
    {
        /// <summary>
        /// Compared by order: any level above NONE enables Log and LogWarning, and only VERBOSE
        /// enables LogVerbose.
        /// </summary>
        public static Api.LoggingLevel _loggingLevel;

        private const string _label = "WeldaTix: ";

        public static void LogError(string str)
        {
            Debug.LogError(_label + str);
        }

        public static void LogErrorInternal(string str)
        {
            // Mask the suspected error so we can't use it as an avenue of attack for fuzzed data
            // and only log to the console that system errors have occurred

            Debug.LogError(_label + "An internal error has occurred");
        }

        public static void LogWarning(string str)
        {
            if (_loggingLevel > Api.LoggingLevel.LOGGING_OFF)
            {
                Debug.LogWarning(_label + str);
            }
        }

        public static void LogWarningInternal(string str) { }

        public static void Log(string str)
        {
            if(_loggingLevel > Api.LoggingLevel.LOGGING_OFF)
            {
                Debug.Log(_label + str);
            }
        }

        public static void LogInternal(string str) { }

        public static void LogVerbose(string str)
        {
            if (_loggingLevel == Api.LoggingLevel.LOGGING_VERBOSE)
            {
                Debug.Log(_label + str);
            }
        }
    }
}
