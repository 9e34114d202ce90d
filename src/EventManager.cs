/*
 * Keeps one combined delegate of handlers for each game event. AddEvent appends a handler to it,
 * and Notify calls every handler added for that event, in the order they were added, with the same
 * data object. Handlers are never removed, and a handler added twice runs twice.
 */
using System;
using System.Collections.Generic;

namespace Legend.Game
{
    public enum GameEvent
    {
        Hall_UserInfoChange,
    }

    public static class EventManager
    {
        private static readonly Dictionary<GameEvent, Action<object>> mEvents = new Dictionary<GameEvent, Action<object>>();

        public static void AddEvent(GameEvent e, Action<object> handle)
        {
            // On the first add, TryGetValue leaves handles null, and null plus handle is just
            // handle.
            mEvents.TryGetValue(e, out Action<object> handles);
            mEvents[e] = handles + handle;
        }

        public static void Notify(GameEvent e, object data)
        {
            if (mEvents.TryGetValue(e, out Action<object> handles))
            {
                // If one handler throws, the handlers added after it do not run for that call.
                handles(data);
            }
        }
    }
}
