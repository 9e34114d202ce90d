/*
 * Shows the player's VIP speaker count in a dialog and sends broadcast messages that use it up.
 * OnEnter posts a signed form to the web interface, and GetVipSpeakerInfoFinish writes the
 * returned count. SendMsg checks the count and a text of 1 to 128 characters, then sends
 * SUB_GC_SEND_VIP_MSG to the game server and opens a loading layer. The server reply reaches
 * OnNetHandle, which is registered in OnNodeLoad and removed in OnExit; it takes the new count
 * from the server and closes the loading layer.
 */
using LitJson;
using UnityEngine;

namespace Legend.Game
{
    public class UI_Callout_dialog : UILayer
    {
        public UILabel lbCalloutNum;//喇叭数量
        public UIInput mInputSendMsg;//输入框
        /// <summary>
        /// Cached count that SendMsg checks before sending. It stays 0 until the web reply or a
        /// server reply sets it, so sending is refused until then.
        /// </summary>
        public int nCalloutNum;//喇叭数量

        public override void OnNodeLoad()
        {
            // Placeholder shown until GetVipSpeakerInfoFinish or OnNetHandle writes a real count.
            lbCalloutNum.text = "-";
            NetEventManager.RegisterEvent(NetCmdType.SUB_GC_SEND_VIP_MSG_BACK, OnNetHandle);
        }

        public override void OnEnter()
        {
            GetVipSpeakerInfo();
        }

        public void GetVipSpeakerInfo()
        {
            string url = GameParams.Instance.InterfaceURL + "?action=getvipspeakercounts";
            string time = GameUtils.GetTimeTick();
            // The sign is built from the same time value that goes into the form, so both fields
            // must come from this one tick.
            string mySign = GameUtils.GetSelfSign(time);

            WWWForm form = new WWWForm();

            form.AddField("userid", HallHandle.UserID.ToString());
            form.AddField("time", time);
            form.AddField("sign", mySign);
            MonoSingleTon<WebResquestManager>.Instance.SendWebRequest(url, form, GetVipSpeakerInfoFinish);
        }

        public void GetVipSpeakerInfoFinish(WWW www)
        {
            JsonData mObject = JsonMapper.ToObject(www.text);
            // Only a code of "0" counts as success. Any other code only logs, and nCalloutNum and
            // the label keep their old values.
            if (string.Equals(mObject["code"].ToString(), "0"))
            {
                // int.Parse throws on a non-integer value; a VipSpeaker of "12" gives 12.
                nCalloutNum = int.Parse(mObject["data"]["VipSpeaker"].ToString());
                lbCalloutNum.text = nCalloutNum + "";
            }
            else
            {
                Debug.LogError("后端服务器出现了错误，请尽快检查！");
            }
        }

        //发送消息
        public void SendMsg()
        {
            if (nCalloutNum <= 0)
            {
                MonoSingleTon<SystemMessageMgr>.Instance.ShowMessageBox("喇叭数量不足!", 1);
                return;
            }
            // Empty input leaves szMsg as "", and the length check below rejects it.
            string szMsg = "";
            if (!string.Equals(mInputSendMsg.value, ""))
            {
                szMsg = mInputSendMsg.value;
            }

            if (szMsg.Length < 1)
            {
                MonoSingleTon<SystemMessageMgr>.Instance.ShowMessageBox("内容不能为空!", 1);
                return;
            }
            // Length counts UTF-16 characters, so 128 Chinese characters pass and 129 are
            // rejected.
            if (szMsg.Length > 128)
            {
                MonoSingleTon<SystemMessageMgr>.Instance.ShowMessageBox("内容不能超过128字!", 1);
                return;
            }
            Debug.LogError("sendVip----- szMsg:" + szMsg);
            //发送后清空内容
            mInputSendMsg.value = "";
            CMD_GC_SendVIPMsg cmd = new CMD_GC_SendVIPMsg();
            cmd.dwUserID = HallHandle.UserID;
            cmd.szMessageContent = szMsg;
            cmd.SetCmdType(NetCmdType.SUB_GC_SEND_VIP_MSG);
            SingleTon<NetFServer>.Instance.ForceSend(cmd, false);
            // The callback given to InitData is the failure path. It clears NetFServer's pending
            // sends and reports a network timeout. When a reply reaches OnNetHandle first, that
            // handler closes this loading layer.
            UI.EnterUI<UI_Loading>(GameEnum.GameHall).InitData("广播正在发送中...", 5, delegate
            {
                SingleTon<NetFServer>.Instance.ClearSend();
                MonoSingleTon<SystemMessageMgr>.Instance.ShowMessageBox("网络超时,发送失败，请检查网络重新赠送！", 4);
            });
        }
        public override void OnButtonClick(GameObject obj)
        {
            switch (obj.name)
            {
                case "btn_close":
                    Close();
                    break;
                case "btn_send":
                    SendMsg();
                    break;
                // Unknown buttons return early, so only close and send play the click sound.
                default:
                    return;
            }
            AudioManager.PlayAudio(GameEnum.GameHall, "click");
        }

        public override void OnNodeAsset(string name, Transform tf)
        {
            switch (name)
            {
                case "lb_calloutNum":
                    lbCalloutNum = tf.GetComponent<UILabel>();
                    break;
                case "input_msg":
                    mInputSendMsg = tf.GetComponent<UIInput>();
                    break;
            }
        }
        public override void OnExit()
        {
            NetEventManager.UnRegisterEvent(NetCmdType.SUB_GC_SEND_VIP_MSG_BACK, OnNetHandle);
        }
        /// <summary>
        /// 消息回包
        /// </summary>
        private void OnNetHandle(NetCmdType type, NetCmdPack pack)
        {
            if (type == NetCmdType.SUB_GC_SEND_VIP_MSG_BACK)
            {
                var msg = pack.ToObj<CMD_GC_SendVIPMsgBack>();
                // A result of 0 means the message was accepted. The server's wVipSpeaker then
                // replaces the local count, so the count is never decremented on this side.
                if (msg.lResultCode == 0)
                {
                    nCalloutNum = msg.wVipSpeaker;
                    lbCalloutNum.text = nCalloutNum.ToString();
                }
                else
                {
                    MonoSingleTon<SystemMessageMgr>.Instance.ShowMessageBox("不能正常发送喇叭", 1);
                }
                // Runs on success and on failure, so any reply dismisses the loading layer that
                // SendMsg opened.
                UI_Loading ld = UI.GetUI<UI_Loading>();
                if (ld != null)
                {
                    ld.Close();
                }
            }
        }
    }
}
