/*
 * Defines the command types and message classes exchanged with the game server as JSON lines. Each
 * message carries a CmdType, which SetCmdType must set before sending, because a new message
 * defaults to the first member, SUB_GP_QUERY_INDIVIDUAL. Requests pair with replies: a profile
 * query with the user info, a real-name submission with its result, and a VIP broadcast with an
 * answer giving the remaining speaker count.
 */
namespace Legend.Game
{
    /// <summary>
    /// NetCmdPack reads CmdType back as an int, so the order of members fixes the numbers on the
    /// wire. Inserting or reordering members changes those numbers for both ends.
    /// </summary>
    public enum NetCmdType
    {
        SUB_GP_QUERY_INDIVIDUAL,
        SUB_GP_USER_INDIVIDUAL,
        SUB_GP_REAL_INFO_AUTH,
        SUB_GP_REAL_INFO_AUTH_RLT,
        SUB_GC_SEND_VIP_MSG,
        SUB_GC_SEND_VIP_MSG_BACK,
    }

    //一帧是命令的JSON：命令类型和字段
    public class NetCmdBase
    {
        public NetCmdType CmdType;

        public void SetCmdType(NetCmdType type)
        {
            CmdType = type;
        }
    }

    public class CMD_GP_QueryIndividual : NetCmdBase
    {
        public uint dwUserID;
    }

    public class CMD_GP_UserIndividual : NetCmdBase
    {
        public uint dwUserID;
        public string szAccounts;
        public long lTicket;
        public string szCompellation;
        public string szPassPortID;
        public int cbIsAddictionEnable;
    }

    public class CMD_GP_RealInfoAuth : NetCmdBase
    {
        public uint dwUserID;
        public string szCompellation;
        public string szPassPortID;
    }

    public class CMD_GP_RealInfoAuthRlt : NetCmdBase
    {
        public int lResultCode;
        public string szDescribeString;
    }

    public class CMD_GC_SendVIPMsg : NetCmdBase
    {
        public uint dwUserID;
        public string szMessageContent;
    }

    public class CMD_GC_SendVIPMsgBack : NetCmdBase
    {
        public int lResultCode;
        public ushort wVipSpeaker;
    }
}
