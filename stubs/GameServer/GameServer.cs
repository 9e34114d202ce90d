// Stand-in for the game's server and its web interface: one user in memory, on 127.0.0.1 at the
// addresses of src/Resources/GameParams.json; pay switches as arguments (`wxpay=0`).
// It prints each real-name request; `realname <code> <text>` typed on its console pushes the result to every client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using LitJson;

namespace Legend.Game
{
    public class GameServer
    {
        public int VipSpeaker = 3;
        public readonly Dictionary<string, int> Switches = new Dictionary<string, int> { { "wxpay", 1 }, { "wxapppay", 1 }, { "alipay", 1 } };
        public readonly Dictionary<string, string> SmsCodes = new Dictionary<string, string>();
        private readonly HttpListener mHttp = new HttpListener();
        private TcpListener mTcp;
        private readonly List<StreamWriter> mClients = new List<StreamWriter>();

        public static void Main(string[] args)
        {
            GameServer server = new GameServer();
            foreach (string arg in args)
            {
                string[] pair = arg.Split('=');
                server.Switches[pair[0]] = int.Parse(pair[1]);
            }
            server.Start();
            Console.WriteLine("game server at " + GameParams.Instance.ServerIP + ":" + GameParams.Instance.ServerPort + ", web interface at " + GameParams.Instance.InterfaceURL);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 3);
                if (words[0] == "realname" && words.Length == 3 && int.TryParse(words[1], out int code)) server.PushRealName(code, words[2]);
            }
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            mHttp.Prefixes.Add(GameParams.Instance.InterfaceURL);
            mHttp.Start();
            mTcp = new TcpListener(IPAddress.Parse(GameParams.Instance.ServerIP), GameParams.Instance.ServerPort);
            mTcp.Start();
            _ = ServeWeb();
            _ = AcceptClients();
        }

        public void Stop()
        {
            mHttp.Close();
            mTcp.Stop();
            lock (mClients)
            {
                mClients.ForEach(client => client.Close());
            }
        }

        public void PushRealName(int code, string text)
        {
            CMD_GP_RealInfoAuthRlt cmd = new CMD_GP_RealInfoAuthRlt { lResultCode = code, szDescribeString = text };
            cmd.SetCmdType(NetCmdType.SUB_GP_REAL_INFO_AUTH_RLT);
            lock (mClients)
            {
                mClients.ForEach(client => client.WriteLine(JsonMapper.ToJson(cmd)));
            }
        }

        //ends when the server stops
        private async Task ServeWeb()
        {
            while (true)
            {
                HttpListenerContext context = await mHttp.GetContextAsync();
                string answer;
                try
                {
                    answer = Answer(context.Request.QueryString["action"], new StreamReader(context.Request.InputStream).ReadToEnd());
                }
                catch (Exception e)
                {
                    answer = Json(1, e.Message, null);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string action, string body)
        {
            var form = HttpUtility.ParseQueryString(body);
            lock (SmsCodes)
            {
                switch (action)
                {
                    case "getvipspeakercounts":
                        return Json(0, "", new Dictionary<string, int> { { "VipSpeaker", VipSpeaker } });
                    case "sendsmscode":
                        string code = Random.Shared.Next(1000000).ToString("D6");
                        SmsCodes[form["mobile"]] = code;
                        Console.WriteLine(form["mobile"] + " " + code);
                        return Json(0, "验证码已发送", null);
                    case "bindmobile":
                        if (SmsCodes.TryGetValue(form["mobile"], out string sent) && sent == form["code"]) return Json(0, "手机绑定成功", null);
                        return Json(1, "验证码错误", null);
                    case "PayOnOff":
                        return Json(0, "", Switches);
                }
                JsonData sign = JsonMapper.ToObject(body);
                string url = GameParams.Instance.InterfaceURL + "pay?order_no=" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "&product_id=" + sign["product_id"] + "&money=" + sign["money"];
                return Json(0, "", new Dictionary<string, string> { { "url", url } });
            }
        }

        private static string Json(int code, string message, object data)
        {
            return JsonMapper.ToJson(new Dictionary<string, object> { { "code", code }, { "message", message }, { "data", data } });
        }

        private async Task AcceptClients()
        {
            while (true)
            {
                TcpClient client = await mTcp.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            StreamReader reader = new StreamReader(client.GetStream());
            StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            lock (mClients)
            {
                mClients.Add(writer);
            }
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                NetCmdPack pack = new NetCmdPack(line);
                if (pack.cmdType == NetCmdType.SUB_GP_REAL_INFO_AUTH)
                {
                    CMD_GP_RealInfoAuth auth = pack.ToObj<CMD_GP_RealInfoAuth>();
                    Console.WriteLine("实名 " + auth.szCompellation + " " + auth.szPassPortID);
                    continue;
                }
                NetCmdBase answer = pack.cmdType == NetCmdType.SUB_GC_SEND_VIP_MSG ? SendVipMsg(pack.ToObj<CMD_GC_SendVIPMsg>()) : UserIndividual();
                lock (mClients)
                {
                    writer.WriteLine(JsonMapper.ToJson(answer));
                }
            }
            lock (mClients)
            {
                mClients.Remove(writer);
            }
            client.Close();
        }

        private NetCmdBase SendVipMsg(CMD_GC_SendVIPMsg msg)
        {
            CMD_GC_SendVIPMsgBack back = new CMD_GC_SendVIPMsgBack();
            back.lResultCode = VipSpeaker > 0 ? 0 : 1;
            if (VipSpeaker > 0)
            {
                VipSpeaker--;
                Console.WriteLine("喇叭 " + msg.dwUserID + ": " + msg.szMessageContent);
            }
            back.wVipSpeaker = (ushort)VipSpeaker;
            back.SetCmdType(NetCmdType.SUB_GC_SEND_VIP_MSG_BACK);
            return back;
        }

        private NetCmdBase UserIndividual()
        {
            CMD_GP_UserIndividual user = new CMD_GP_UserIndividual
            {
                dwUserID = GameParams.Instance.UserID,
                szAccounts = "player" + GameParams.Instance.UserID,
                lTicket = 5000,
                szCompellation = "",
                szPassPortID = "",
                cbIsAddictionEnable = 1,
            };
            user.SetCmdType(NetCmdType.SUB_GP_USER_INDIVIDUAL);
            return user;
        }
    }
}
