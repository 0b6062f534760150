// Stand-in for Unity: Debug logging to standard error (plain C#, not the real engine).
using System;

namespace UnityEngine
{
    /// <summary>
    /// LogType here has no Assert member, so Warning, Log and Exception are 1, 2 and 3. In Unity,
    /// Assert is 1 and these are 2, 3 and 4.
    /// </summary>
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception,
    }

    /// <summary>Writes each message as one line to standard error and raises Application.logMessageReceived.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, Text(message), string.Empty);

        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), string.Empty);

        public static void LogError(object message) => Write(LogType.Error, Text(message), string.Empty);

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        /// <summary>
        /// The context is dropped in this stub. Unity uses it to point the console entry at an
        /// object.
        /// </summary>
        public static void LogException(Exception exception, Object context) => LogException(exception);

        static string Text(object message) => message == null ? "Null" : message.ToString();

        static void Write(LogType type, string condition, string stackTrace)
        {
            switch (type)
            {
                case LogType.Warning:
                    Console.Error.WriteLine("Warning: " + condition);
                    break;
                case LogType.Error:
                    Console.Error.WriteLine("Error: " + condition);
                    break;
                case LogType.Exception:
                    Console.Error.WriteLine("Exception: " + condition);
                    if (stackTrace.Length > 0)
                    {
                        Console.Error.WriteLine(stackTrace);
                    }
                    break;
                default:
                    Console.Error.WriteLine(condition);
                    break;
            }
            Application.RaiseLogMessage(condition, stackTrace, type);
        }
    }
}
