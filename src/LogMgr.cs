/*
 * Thin wrappers that send messages to Unity's normal and error logs.
 */
using UnityEngine;

namespace Debuger
{
    public static class LogMgr
    {
        public static void Log(object msg)
        {
            Debug.Log(msg);
        }

        public static void LogError(object msg)
        {
            Debug.LogError(msg);
        }
    }
}
