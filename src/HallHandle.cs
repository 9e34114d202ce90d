/*
 * Holds the signed-in user's profile in static fields. QueryIndividualInfo asks the game server
 * for the profile of UserID, and the reply, dispatched on the main thread, overwrites the profile
 * fields through OnNetHandle.
 */
namespace Legend.Game
{
    //大厅用户信息
    public static class HallHandle
    {
        public static uint UserID;
        public static string Accounts;
        public static long lTicket;
        public static string Compellation;
        public static string PassPortID;
        public static int IsAddictionEnable;

        /// <summary>
        /// Runs before the first use of any HallHandle member, so the reply handler is registered
        /// before any query can be sent.
        /// </summary>
        static HallHandle()
        {
            NetEventManager.RegisterEvent(NetCmdType.SUB_GP_USER_INDIVIDUAL, OnNetHandle);
        }

        public static void QueryIndividualInfo()
        {
            CMD_GP_QueryIndividual cmd = new CMD_GP_QueryIndividual();
            cmd.dwUserID = UserID;
            cmd.SetCmdType(NetCmdType.SUB_GP_QUERY_INDIVIDUAL);
            // SingleTon gives every caller the same NetFServer, which connects on this send if no
            // connection is open.
            SingleTon<NetFServer>.Instance.ForceSend(cmd, false);
        }

        private static void OnNetHandle(NetCmdType type, NetCmdPack pack)
        {
            // The reply's dwUserID is not copied, so UserID keeps the value it was queried with.
            var msg = pack.ToObj<CMD_GP_UserIndividual>();
            Accounts = msg.szAccounts;
            lTicket = msg.lTicket;
            Compellation = msg.szCompellation;
            PassPortID = msg.szPassPortID;
            IsAddictionEnable = msg.cbIsAddictionEnable;
        }
    }
}
