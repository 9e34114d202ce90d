/*
 * Keeps one line-based JSON connection to the game server. ForceSend serializes a command into a
 * pending list, connects on demand and writes every pending line. Connect opens the socket and
 * starts a background thread in Receive, which turns each incoming line into a NetCmdPack and
 * hands its dispatch to the main thread. When the stream ends the writer is dropped, so the next
 * send reconnects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using LitJson;
using UnityEngine;

namespace Legend.Game
{
    public class NetFServer
    {
        private readonly List<string> mSendList = new List<string>();
        private StreamWriter mWriter;

        public void ForceSend(NetCmdBase cmd, bool wait)
        {
            // Queued first, so a command survives a failed connect and goes out, in order, with
            // the next successful call.
            mSendList.Add(JsonMapper.ToJson(cmd));
            try
            {
                // The receive thread also clears mWriter when the server closes the connection, so
                // the reconnect happens here.
                if (mWriter == null)
                {
                    Connect();
                }
                foreach (string line in mSendList)
                {
                    mWriter.WriteLine(line);
                }
                // Reached only when every pending line was written; after an exception the list is
                // kept as it is.
                mSendList.Clear();
            }
            catch (Exception e)
            {
                mWriter = null;
                Debug.LogError("连接游戏服务器失败: " + e.Message);
            }
        }

        //丢掉还没发出去的命令
        public void ClearSend()
        {
            mSendList.Clear();
        }

        private void Connect()
        {
            // The TcpClient constructor connects synchronously and throws if the server is
            // unreachable, which lands in ForceSend's catch.
            TcpClient client = new TcpClient(GameParams.Instance.ServerIP, GameParams.Instance.ServerPort);
            StreamReader reader = new StreamReader(client.GetStream());
            // AutoFlush puts each WriteLine on the socket at once, so each line reaches the server
            // as one command.
            mWriter = new StreamWriter(client.GetStream()) { AutoFlush = true };
            // A background thread does not keep the process alive. It is given this writer so it
            // can later tell whether mWriter still belongs to its connection.
            new Thread(() => Receive(reader, mWriter)) { IsBackground = true }.Start();
        }

        private void Receive(StreamReader reader, StreamWriter writer)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Parsed here on the receive thread, while the handlers run later on the main
                    // thread via TimeManager's Update.
                    NetCmdPack pack = new NetCmdPack(line);
                    TimeManager.AddCallThread(() => NetEventManager.Dispatch(pack));
                }
            }
            catch (IOException)
            {
            }
            // Clears mWriter only if it is still this connection's writer, so a newer connection
            // opened by a later ForceSend is not dropped.
            Interlocked.CompareExchange(ref mWriter, null, writer);
        }
    }
}
