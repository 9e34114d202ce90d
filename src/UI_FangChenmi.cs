/*
 * Dialog for real-name verification and phone binding. OnEnter finds the inputs under scale/. If
 * HallHandle already holds a name or an ID, every field is masked and submitting is disabled.
 * btn_SendCode checks the phone number and runs GetCodeRequest, which posts to the sendsmscode
 * action and, on success, starts a countdown that CodeTimeEndAct ends. btn_queding checks name, ID
 * and phone, sends SUB_GP_REAL_INFO_AUTH to the game server and also runs GetPhoneRequest to bind
 * the phone over HTTP. The server's result reaches OnNetHandle, which is registered in OnNodeLoad
 * and removed in OnExit.
 */
using System.Collections;
using UnityEngine;
using System.Text.RegularExpressions;

using LitJson;
namespace Legend.Game
{
    //防沉迷
    public class UI_FangChenmi : UILayer
    {
        /// <summary>
        /// Built by static initializers, so GameParams.Instance.InterfaceURL must be set before
        /// this class is first used. Later changes to it are not picked up.
        /// </summary>
        public static string GETCODE_URL = GameParams.Instance.InterfaceURL + "?action=sendsmscode";
        public static string GETPHONE_URL = GameParams.Instance.InterfaceURL + "?action=bindmobile";

        #region UI 变量

        public UIInput input_name;
        public UIInput input_id;
        public UIInput input_phone;
        public UIInput input_code;
        public GameObject btn_queding;
        public GameObject Sendcode;
        /// <summary>
        /// True from a successful code request until CodeTimeEndAct. While it is true, btn_SendCode
        /// is ignored.
        /// </summary>
        public bool IsSendCode;
        #endregion
        public UILabel nexttime;
        public override void OnEnter()
        {
            base.OnEnter();
            InitUI();
            InitData();
        }

        private UI_FangChenmi()
        {
            print("");
        }

        public IEnumerator GetCodeRequest()
        {
            Debug.LogError("走到code 回调");
            string time = GameUtils.GetTimeTick();
            string mySign = GameUtils.GetSelfSign(time);
            print("sign=" + mySign);
            WWWForm form = new WWWForm();
            form.AddField("userid", HallHandle.UserID.ToString());
            form.AddField("time", time);
            form.AddField("sign", mySign);
            form.AddField("mobile", input_phone.text);
            WWW www = new WWW(GETCODE_URL, form);
            // The coroutine waits here until the WWW request finishes.
            yield return www;
            // On a transport error the send button is un-grayed at once so the player can retry,
            // and IsSendCode stays false.
            if (!string.IsNullOrEmpty(www.error) || !www.isDone)
            {
                DebugKit.LogError(www.error);
                Sendcode.GetComponent<UISprite>().IsGray = false;
                yield break;
            }
            JsonData mObject = JsonMapper.ToObject(www.text);
            if (string.Equals(mObject["code"].ToString(), "0"))
            {
                IsSendCode = true;
                nexttime.gameObject.SetActive(true);
                // The countdown of 60 runs in nexttime; when it ends, CodeTimeEndAct hides the
                // label and allows another send.
                TimeManager.NextTime(60, nexttime, () => CodeTimeEndAct());
            }
            else
            {
                Sendcode.GetComponent<UISprite>().IsGray = false;
            }
            // The server's message is shown on success and on failure.
            MonoSingleTon<SystemMessageMgr>.Instance.ShowMessageBox(mObject["message"].ToString(), 3);
        }

        public void CodeTimeEndAct()
        {
            nexttime.gameObject.SetActive(false);

            IsSendCode = false;
            Sendcode.GetComponent<UISprite>().IsGray = false;
        }
        public IEnumerator GetPhoneRequest()
        {
            string time = GameUtils.GetTimeTick();
            string mySign = GameUtils.GetSelfSign(time);
            WWWForm form = new WWWForm();
            form.AddField("userid", HallHandle.UserID.ToString());
            form.AddField("time", time);
            form.AddField("sign", mySign);
            form.AddField("mobile", input_phone.text);
            // The same signed fields as GetCodeRequest, plus the code the player typed.
            form.AddField("code", input_code.text);

            WWW www = new WWW(GETPHONE_URL, form);
            yield return www;
            if (!string.IsNullOrEmpty(www.error) || !www.isDone)
            {
                DebugKit.LogError(www.error);
                yield break;
            }
            JsonData mObject = JsonMapper.ToObject(www.text);
            MonoSingleTon<SystemMessageMgr>.Instance.ShowMessageBox(mObject["message"].ToString(), 3);
            // Only a "0" code refreshes the individual info and closes the layer. The message
            // above has already been shown in either case.
            if (string.Equals(mObject["code"].ToString(), "0"))
            {
                HallHandle.QueryIndividualInfo();
                Close();
            }

        }

        public void InitUI()
        {
            input_name = transform.Find("scale/real_name/Input").GetComponent<UIInput>();
            input_id = transform.Find("scale/id_number/Input").GetComponent<UIInput>();
            input_phone = transform.Find("scale/Phonenum/Input").GetComponent<UIInput>();
            input_code= transform.Find("scale/Codenum/Input").GetComponent<UIInput>();
            btn_queding = transform.Find("scale/btn_queding").gameObject;
            Sendcode = transform.Find("scale/btn_SendCode").gameObject;
            nexttime = transform.Find("scale/nexttime").GetComponent<UILabel>();
        }

        public void InitData()
        {
            // A value of 1 shows the send-code button; any other value hides it. OnNetHandle sets
            // the value to 2 after a successful verification.
            if (HallHandle.IsAddictionEnable != 1)
            {
                Sendcode.gameObject.SetActive(false);
            }
            else
            {
                Sendcode.gameObject.SetActive(true);
            }
            // The form stays editable only when both fields are empty. If either is set, the
            // fields are masked with asterisks and their colliders are turned off so they cannot
            // take focus.
            if (string.IsNullOrEmpty(HallHandle.Compellation) && string.IsNullOrEmpty(HallHandle.PassPortID))
            {
                btn_queding.SetActive(true);
            }
            else
            {
                input_id.value =  "******************"  ;
                input_phone.value ="***********"  ;
                input_code.value = "******";
                input_name.value = "******";
                input_name.transform.GetComponent<BoxCollider>().enabled = false;
                input_id.transform.GetComponent<BoxCollider>().enabled = false;
                input_phone.transform.GetComponent<BoxCollider>().enabled = false;
                input_code.transform.GetComponent<BoxCollider>().enabled = false;
                btn_queding.SetActive(false);
            }
        }
        public override void OnNodeLoad()
        {
            NetEventManager.RegisterEvent(NetCmdType.SUB_GP_REAL_INFO_AUTH_RLT, OnNetHandle);
        }
        public override void OnExit()
        {
            NetEventManager.UnRegisterEvent(NetCmdType.SUB_GP_REAL_INFO_AUTH_RLT, OnNetHandle);
        }
        private void OnNetHandle(NetCmdType type, NetCmdPack pack)
        {
            if (type == NetCmdType.SUB_GP_REAL_INFO_AUTH_RLT)
            {
                var msg = pack.ToObj<CMD_GP_RealInfoAuthRlt>();
                Debug.Log("实名认证结果：" + msg.lResultCode);
                if (msg.lResultCode == 0)
                {
                    // Keeps the typed values locally and raises Hall_UserInfoChange so other views
                    // refresh. The layer closes before the result dialog appears.
                    HallHandle.Compellation = input_name.value;
                    HallHandle.PassPortID = input_id.value;

                    HallHandle.IsAddictionEnable = 2;
                    EventManager.Notify(GameEvent.Hall_UserInfoChange, null);
                    Close();
                    MonoSingleTon<SystemMessageMgr>.Instance.DialogShow(msg.szDescribeString);
                }
                else
                {
                    MonoSingleTon<SystemMessageMgr>.Instance.DialogShow(msg.szDescribeString);
                }
            }
        }

        #region 验证逻辑
        private string CheckRealName(string realName)
        {
            if (string.IsNullOrEmpty(realName))
                return "请输入真实姓名";
            // IndexOf(" ") catches only the ASCII space character.
            if (realName.IndexOf(" ") != -1)
                return "姓名不能含有空格";
            if (HasNumber(realName))
                return "姓名中不能含有数字";
            return null;
        }
        private bool HasNumber(string str)
        {
            char[] chars = str.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                // char.IsNumber is true for any Unicode numeric character, so a name such as "张三1"
                // is rejected.
                if (char.IsNumber(chars[i]))
                    return true;
            }
            return false;
        }

        // 游戏ID验证
        private string CheckPassPortId(string passport)
        {
            if (string.IsNullOrEmpty(passport))
                return "请填写游戏ID";
            if (passport.IndexOf(" ") != -1)
                return "游戏ID不能包含空格字符";
            return null;
        }

        // 手机号验证
        private string CheckPhonenum(string phonenum)
        {
            if (string.IsNullOrEmpty(phonenum))
                return "请填你的手机号";
            if (phonenum.IndexOf(" ") != -1)
                return "手机号码不能包含空格字";
            // Only the length is checked here; it must be exactly 11 characters.
            if (phonenum.Length != 11)
                return "手机格式不正确,请重新输入";
            return null; 
        }

        public static bool CheckPhone(string phone)
        {
            // Requires one of the listed three-digit prefixes followed by exactly eight digits, 11
            // in total; 13812345678 matches.
            Regex regex = new Regex(@"^(13[0-9]|14[5|7]|15[0|1|2|3|5|6|7|8|9]|18[0|1|2|3|5|6|7|8|9])\d{8}$");
            if (regex.IsMatch(phone))
            {
                return true;
            }
            return false;
        }
        #endregion
        #region UI消息
        public override void OnButtonClick(GameObject obj)
        {
            // Every button, close included, goes through the base handler first.
            base.OnButtonClick(obj);

            switch (obj.name)
            {
                case "btn_close":
                    Close();
                    break;
                case "btn_SendCode":
                    if (IsSendCode)
                    {
                        return;
                    }
                    Debug.LogError("input_phone.value="+ input_phone.value);
                    if (CheckPhonenum(input_phone.value) != null)
                    {
                        Debug.LogError("zoudao zhema "+CheckPhonenum(input_phone.value));
                        SingleTon<WndManager>.Instance.ShowUI(EnumUI.PromptMsgUI, PromptMsgData.GenPromptWithOkay(CheckPhonenum(input_phone.value)));
                        return;
                    }
                    // Grayed before the request starts. It is un-grayed on a failed request or
                    // when the countdown ends.
                    Sendcode.GetComponent<UISprite>().IsGray = true;
                    StartCoroutine(GetCodeRequest());
                    break;
                //提交实名
                case "btn_queding":
                    Debug.Log(input_id.text);
                    // ?? returns the first failure found, so a bad name is reported before the ID
                    // is checked.
                    string error = CheckRealName(input_name.value) ?? CheckPassPortId(input_id.value);
                    if (error != null)
                    {
                        SingleTon<WndManager>.Instance.ShowUI(EnumUI.PromptMsgUI, PromptMsgData.GenPromptWithOkay(error));
                        return;
                    }
                    if (CheckPhonenum(input_phone.value) != null)
                    {
                        Debug.LogError("zoudao zhema " + CheckPhonenum(input_phone.value));
                        SingleTon<WndManager>.Instance.ShowUI(EnumUI.PromptMsgUI, PromptMsgData.GenPromptWithOkay(CheckPhonenum(input_phone.value)));
                        return;
                    }
                    CMD_GP_RealInfoAuth cmd = new CMD_GP_RealInfoAuth();
                    cmd.dwUserID = HallHandle.UserID;
                    cmd.szCompellation = input_name.value;
                    cmd.szPassPortID = input_id.value;
                    cmd.SetCmdType(NetCmdType.SUB_GP_REAL_INFO_AUTH);
                    // The server command and the HTTP phone binding start together and neither
                    // waits for the other. Both OnNetHandle and GetPhoneRequest can close this
                    // layer.
                    SingleTon<NetFServer>.Instance.ForceSend(cmd, false);
                    StartCoroutine(GetPhoneRequest());
                    break;
            }
        }
        #endregion
    }
}
