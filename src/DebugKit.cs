/*
 * Passes error messages straight to Unity's error log.
 */
using UnityEngine;

namespace Legend.Game
{
    public static class DebugKit
    {
        public static void LogError(object msg)
        {
            Debug.LogError(msg);
        }
    }
}
