/*
 * Builds request signatures. makeSign joins the parameters into a query-style string, appends the
 * key and returns the MD5 as lowercase hex. GetSelfSign signs the current user id and a
 * caller-given time, using the account name as key, and GetTimeTick supplies such a time in Unix
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Legend.Game
{
    public static class GameUtils
    {
        public static string GetTimeTick()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        }

        public static string GetSelfSign(string time)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            // UserID comes from GameParams in MainEntrace.Awake, but Accounts only arrives with
            // the server's user info reply. Before that reply the key is null, and StringBuilder
            // appends nothing for it.
            param.Add("userid", HallHandle.UserID.ToString());
            param.Add("time", time);
            return makeSign(param, HallHandle.Accounts);
        }

        //MD5(k1=v1&k2=v2&key=KEY)，按参数的顺序
        public static string makeSign(Dictionary<string, string> param, string key)
        {
            StringBuilder sb = new StringBuilder();
            // Pairs go in the order the dictionary enumerates them. Example: userid 7, time 100
            // and key abc give "userid=7&time=100&key=abc", whose 16-byte MD5 becomes 32 lowercase
            // hex characters.
            foreach (KeyValuePair<string, string> pair in param)
            {
                sb.Append(pair.Key).Append('=').Append(pair.Value).Append('&');
            }
            sb.Append("key=").Append(key);
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(sb.ToString()))).ToLower();
        }
    }
}
