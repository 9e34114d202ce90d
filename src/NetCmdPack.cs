/*
 * Wraps one received line. The constructor parses it once to read the command type for dispatch,
 * and ToObj parses the kept text again into whatever message class the handler asks for.
 */
using LitJson;

namespace Legend.Game
{
    //收到的一帧：一行命令的JSON
    public class NetCmdPack
    {
        public NetCmdType cmdType;
        private string mJson;

        public NetCmdPack(string json)
        {
            mJson = json;
            // The line must be a JSON object with an integer CmdType field, or the explicit int
            // conversion of the JsonData fails.
            cmdType = (NetCmdType)(int)JsonMapper.ToObject(json)["CmdType"];
        }

        public T ToObj<T>()
        {
            // Each call reparses the line, so two handlers of one pack each get their own object.
            return JsonMapper.ToObject<T>(mJson);
        }
    }
}
