/*
 * Once registered, routes messages from Unity's log event into Kilogger. It maps Unity's log types
 * onto Kilogger levels so that the configured threshold filters them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace quarefen.logger
{
    public static class UnityLogToLog4Net 
    {
        public static void Register()
        {
            // Unsubscribing first keeps repeated Register calls from adding the handler twice,
            // which would log each message twice.
            Application.logMessageReceived -= UnityLogToLog4Net.LogToLog4Net;
            Application.logMessageReceived += UnityLogToLog4Net.LogToLog4Net;
        }

        public static void UnRegister()
        {
            Application.logMessageReceived -= UnityLogToLog4Net.LogToLog4Net;
        }

        private static void LogToLog4Net(string condition, string stackTrace, LogType type)
        {
            switch (type)
            {
                // Asserts and exceptions both count as fatal.
                case LogType.Assert:
                case LogType.Exception:
                    {
                        Kilogger.Fatal(condition);
                        break;
                    }
                case LogType.Error:
                    {
                        Kilogger.Error( condition);
                        break;
                    }
                case LogType.Warning:
                    {
                        Kilogger.Warn(condition);
                        break;
                    }
                case LogType.Log:
                    {
                        // Plain Unity logs map to Debug, so they pass only when IsDebugEnabled
                        // holds.
                        Kilogger.Debug(condition);
                        break;
                    }
            }
        }

    }
}
