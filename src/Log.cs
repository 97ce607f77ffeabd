/*
 * Passes each message unchanged to UnityEngine.Debug: Warning goes to LogWarning, Error to
 * LogError, and Debug, Info and Critical to Log.
 */
using UnityEngine;

namespace XXEngine
{
    /// <summary>
    /// 日志
    /// </summary>
    public class Log
    {
        public static void Debug(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void Info(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void Warning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void Error(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void Critical(object message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
