/*
 * Routes received packs to handlers by command type. The handlers for one type are kept as a
 * single combined delegate: RegisterEvent appends, UnRegisterEvent removes, and Dispatch calls all
 * of them with the pack's type and the pack. NetFServer queues Dispatch through TimeManager, so
 * handlers run on the main thread during Update.
 */
using System.Collections.Generic;

namespace Legend.Game
{
    public delegate void NetEventHandle(NetCmdType type, NetCmdPack pack);

    public static class NetEventManager
    {
        private static readonly Dictionary<NetCmdType, NetEventHandle> mEvents = new Dictionary<NetCmdType, NetEventHandle>();

        public static void RegisterEvent(NetCmdType type, NetEventHandle handle)
        {
            mEvents.TryGetValue(type, out NetEventHandle handles);
            mEvents[type] = handles + handle;
        }

        public static void UnRegisterEvent(NetCmdType type, NetEventHandle handle)
        {
            if (mEvents.TryGetValue(type, out NetEventHandle handles))
            {
                // Delegate removal takes out the last matching occurrence. Removing the only
                // handler leaves null in the map, which Dispatch checks for.
                mEvents[type] = handles - handle;
            }
        }

        public static void Dispatch(NetCmdPack pack)
        {
            if (mEvents.TryGetValue(pack.cmdType, out NetEventHandle handles) && handles != null)
            {
                // Each handler calls ToObj itself. If one handler throws, the later ones for this
                // pack do not run.
                handles(pack.cmdType, pack);
            }
        }
    }
}
