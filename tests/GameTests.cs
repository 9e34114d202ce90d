/*
 * Runs the game's UI flows end to end against a GameServer started for each test. xUnit builds a
 * new GameTests for every test and disposes it afterwards. The constructor starts the server,
 * makes sure MainEntrace exists, steps frames until account info arrives, and clears the captured
 * console. Test bodies drive the UI with text commands through Player.Command and step time with
 * Player.Frame. They then assert on UI state, on server counters and on the console text, which is
 * captured in one shared writer. Parallel runs are disabled because the UI, HallHandle, the SDK
 * singleton and the console are all static.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Legend.Game
{
    public class GameTests : IDisposable
    {
        /// <summary>
        /// One writer serves all tests because Console.SetOut is process-wide. It is synchronized
        /// because SDK callbacks and web answers write from thread-pool threads.
        /// </summary>
        static readonly StringWriter mLog = new StringWriter();
        readonly GameServer mServer = new GameServer();

        static GameTests()
        {
            Console.SetOut(TextWriter.Synchronized(mLog));
        }

        public GameTests()
        {
            mServer.Start();
            // Cleared so the wait below ends only on an answer from this test's own server.
            HallHandle.Accounts = null;
            // MainEntrace.Instance survives between tests, so the object is made once; later tests
            // only ask again for the individual info.
            if (MainEntrace.Instance == null) new GameObject("MainEntrace").AddComponent<MainEntrace>();
            else HallHandle.QueryIndividualInfo();
            RunUntil(() => HallHandle.Accounts != null);
            // Drops setup output so log asserts see only what the test body caused.
            mLog.GetStringBuilder().Clear();
        }

        public void Dispose()
        {
            // Iterates a copy, so Close may change mOpenList during the loop.
            UI.mOpenList.ToList().ForEach(layer => layer.Close());
            mServer.Stop();
            // Pause before the next test starts a fresh server.
            Thread.Sleep(100);
        }

        static string Log { get { return mLog.ToString(); } }

        /// <summary>
        /// At most 300 frames of 0.02 s, which is 6 game seconds and at least 3 s of real time with
        /// the sleeps. The sleeps give background network and SDK threads time to answer. It
        /// returns silently on timeout, so the asserts that follow report the failure.
        /// </summary>
        static void RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                Player.Frame(0.02f);
                Thread.Sleep(10);
            }
        }

        static void Do(params string[] commands)
        {
            Array.ForEach(commands, Player.Command);
        }

        /// <summary>
        /// The command names the layer by its type name; the layer is then fetched back from UI.
        /// </summary>
        static T Open<T>() where T : UILayer
        {
            Do("open " + typeof(T).Name);
            return UI.GetUI<T>();
        }

        static GameObject Node(UILayer layer, string path)
        {
            // A missing path makes Find return null, which fails here with a
            // NullReferenceException rather than an assert.
            return layer.transform.Find(path).gameObject;
        }

        /// <summary>
        /// Fills name and ID so pay flows pass the real-name step;
        /// DailyPayFollowsRealNameAndSwitches shows the dialog appearing only before this is
        /// called.
        /// </summary>
        static void Signed()
        {
            HallHandle.Compellation = "张三";
            HallHandle.PassPortID = "110101199001011234";
        }

        [Fact]
        public void CalloutShowsSpeakersAndSendsThroughTheServer()
        {
            UI_Callout_dialog dialog = Open<UI_Callout_dialog>();
            // "-" is shown until the server's speaker count arrives.
            Assert.Equal("-", dialog.lbCalloutNum.text);
            RunUntil(() => dialog.lbCalloutNum.text == "3");
            Do("type input_msg 大家好", "click btn_send");
            // The input is emptied and the loading layer shown before any answer comes back.
            Assert.Equal("", dialog.mInputSendMsg.value);
            Assert.NotNull(UI.GetUI<UI_Loading>());
            // The count drops from 3 to 2 once the send is answered, and the server's own counter
            // agrees.
            RunUntil(() => dialog.lbCalloutNum.text == "2");
            Assert.Equal(2, mServer.VipSpeaker);
            Assert.Null(UI.GetUI<UI_Loading>());
            Do("click btn_close");
            Assert.Null(UI.GetUI<UI_Callout_dialog>());
        }

        [Fact]
        public void CalloutRefusesNoSpeakerEmptyAndTooLong()
        {
            UI_Callout_dialog dialog = Open<UI_Callout_dialog>();
            // This send comes before the count has loaded, giving the no-speaker message. Setting
            // the count to 1 afterwards lets the next sends reach the empty-text and length
            // checks.
            Do("type input_msg hi", "click btn_send");
            dialog.nCalloutNum = 1;
            // 129 characters is one past the 128 limit in the message.
            Do("type input_msg", "click btn_send", "type input_msg " + new string('a', 129), "click btn_send");
            Assert.Contains("喇叭数量不足!", Log);
            Assert.Contains("内容不能为空!", Log);
            Assert.Contains("内容不能超过128字!", Log);
            Assert.Null(UI.GetUI<UI_Loading>());
        }

        [Fact]
        public void CalloutSendTimesOutWithoutAnswer()
        {
            UI_Callout_dialog dialog = Open<UI_Callout_dialog>();
            mServer.Stop();
            Thread.Sleep(100);
            dialog.nCalloutNum = 1;
            Do("type input_msg hi", "click btn_send");
            // After 4.9 s the loading layer is still up; the next 0.2 s brings the total to 5.1 s,
            // past the point where it closes with the timeout message.
            Player.Frame(4.9f);
            Assert.NotNull(UI.GetUI<UI_Loading>());
            Player.Frame(0.2f);
            Assert.Null(UI.GetUI<UI_Loading>());
            Assert.Contains("网络超时", Log);
        }

        [Fact]
        public void ExchangeStoreListsTicketsAndItemsOfType1()
        {
            UI_ExChangeStore store = Open<UI_ExChangeStore>();
            Assert.Equal("5000", store.ticketLabel.text);
            Transform grid = store.grid.transform;
            // The grid order is checked as well as the names. The second entry's price and icon
            // are then checked.
            Assert.Equal(new[] { "10元话费", "30元话费", "记牌器x10", "超级加倍卡x5" }, Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).Find("lb_name").GetComponent<UILabel>().text));
            Assert.Equal("3000", grid.GetChild(1).Find("lb_price").GetComponent<UILabel>().text);
            Assert.Equal("ex_huafei30", grid.GetChild(1).Find("spt_icon").GetComponent<UISprite>().spriteName);
        }

        [Fact]
        public void DailyPackShowsItsContents()
        {
            UI_Daily daily = Open<UI_Daily>();
            Do("click btn_30");
            Transform gifts = daily.transform.Find("gift_items");
            // Only active gift slots are read, so slots hidden for this pack don't count.
            Assert.Equal(new[] { "蓝钻", "乐豆", "记牌器", "话费券" }, Enumerable.Range(0, gifts.childCount).Select(gifts.GetChild).Where(gift => gift.gameObject.activeSelf).Select(gift => gift.Find("lb_title").GetComponent<UILabel>().text));
            Assert.Equal("30", daily.transform.Find("lb_money").GetComponent<UILabel>().text);
            Assert.True(Node(daily, "rmb_items/btn_30/effect").activeSelf);
            // The btn_6 pack moves the highlight off btn_30, shows the empty marker and hides the
            // pay button.
            Do("click btn_6");
            Assert.False(Node(daily, "rmb_items/btn_30/effect").activeSelf);
            Assert.True(Node(daily, "spt_null").activeSelf);
            Assert.False(Node(daily, "btn_pay").activeSelf);
        }

        [Fact]
        public void DailyPayFollowsRealNameAndSwitches()
        {
            UI_Daily daily = Open<UI_Daily>();
            Do("click btn_30", "click btn_pay");
            Assert.NotNull(UI.GetUI<UI_FangChenmi>());
            UI.GetUI<UI_FangChenmi>().Close();
            Signed();
            Do("click btn_pay");
            Assert.True(Node(daily, "pay_items").activeSelf);
            (string, string)[] cases = { ("wxpay=0 wxapppay=0", "[SDK] Alipay"), ("alipay=0 wxpay=0", "[SDK] Wechat"), ("alipay=0 wxapppay=0", "[OpenURL] " + GameParams.Instance.InterfaceURL + "pay?order_no=") };
            foreach ((string switches, string expected) in cases)
            {
                // A key is set to 0 when "key=0" appears in the case string, otherwise to 1. In
                // the first case wxpay and wxapppay become 0 and alipay stays 1, so the Alipay SDK
                // call is expected.
                mServer.Switches.Keys.ToList().ForEach(key => mServer.Switches[key] = switches.Contains(key + "=0") ? 0 : 1);
                mLog.GetStringBuilder().Clear();
                Do("click btn_pay");
                Assert.Contains(expected, Log);
            }
        }

        [Fact]
        public void SdkPayEndsUnpaidOrKeepsThePaidOrder()
        {
            Signed();
            UI_Daily daily = Open<UI_Daily>();
            Do("click btn_30", "click btn_pay", "click btn_alipay");
            Assert.NotNull(UI.GetUI<UI_Loading>());
            // The SDK stub answers -1 (unpaid) from another thread, so frames run until the cancel
            // message is logged.
            RunUntil(() => Log.Contains("用户取消支付"));
            Assert.Null(UI.GetUI<UI_Loading>());
            SingleTon<SDKMgr>.Instance.Paid = true;
            Do("click btn_alipay");
            RunUntil(() => PayManager.mFinishOrders.Count > 0);
            // Reset before the asserts so a failing assert can't leave the shared singleton paying
            // in later tests.
            SingleTon<SDKMgr>.Instance.Paid = false;
            // Single also requires that exactly one order finished.
            Assert.Equal("gift_30", PayManager.mFinishOrders.Single().szProductID);
            Assert.Equal("支付确认中...", Node(UI.GetUI<UI_Loading>(), "lb_msg").GetComponent<UILabel>().text);
        }

        [Fact]
        public void RealNameDialogShowsByAddictionAndRealName()
        {
            UI_FangChenmi dialog = Open<UI_FangChenmi>();
            Assert.True(dialog.Sendcode.activeSelf);
            Assert.True(dialog.btn_queding.activeSelf);
            dialog.Close();
            Signed();
            // Signed plus an addiction state of 2 turns the dialog read-only: code and confirm
            // buttons are hidden, the phone is masked and its input is not clickable.
            HallHandle.IsAddictionEnable = 2;
            dialog = Open<UI_FangChenmi>();
            Assert.False(dialog.Sendcode.activeSelf);
            Assert.False(dialog.btn_queding.activeSelf);
            Assert.Equal("***********", dialog.input_phone.value);
            Assert.False(dialog.input_phone.GetComponent<BoxCollider>().enabled);
        }

        [Fact]
        public void SendCodeChecksThePhoneThenCountsDown()
        {
            UI_FangChenmi dialog = Open<UI_FangChenmi>();
            foreach (string phone in new[] { "", "138 0013800", "1380013800" })
            {
                // Empty, containing a space, and 10 digits: each gives its own message.
                Do("type scale/Phonenum/Input " + phone, "click btn_SendCode");
            }
            Assert.Contains("请填你的手机号", Log);
            Assert.Contains("手机号码不能包含空格字", Log);
            Assert.Contains("手机格式不正确,请重新输入", Log);
            Do("type scale/Phonenum/Input 13800138000", "click btn_SendCode");
            // The button greys at once, while the countdown label appears only after the server's
            // answer. Sixty 1 s frames then run it out and restore the button.
            Assert.True(dialog.Sendcode.GetComponent<UISprite>().IsGray);
            RunUntil(() => dialog.nexttime.gameObject.activeSelf);
            Assert.Equal("60s", dialog.nexttime.text);
            Assert.Contains("验证码已发送", Log);
            Assert.Equal(new[] { "13800138000" }, mServer.SmsCodes.Keys);
            for (int i = 0; i < 60; i++)
            {
                Player.Frame(1);
            }
            Assert.False(dialog.nexttime.gameObject.activeSelf);
            Assert.False(dialog.Sendcode.GetComponent<UISprite>().IsGray);
        }

        [Fact]
        public void SubmitChecksTheInputsSendsTheRealNameAndBindsThePhone()
        {
            Open<UI_FangChenmi>();
            // Each confirm click comes after one more field is filled, so each click stops at the
            // next missing or bad field.
            Do("type scale/Phonenum/Input 1380013800", "click btn_queding", "type scale/real_name/Input 张三", "click btn_queding", "type scale/id_number/Input 110101199001011234", "click btn_queding");
            Assert.Contains("请输入真实姓名", Log);
            Assert.Contains("请填写游戏ID", Log);
            Assert.Contains("手机格式不正确,请重新输入", Log);
            Do("type scale/Phonenum/Input 13800138000", "click btn_SendCode");
            RunUntil(() => mServer.SmsCodes.Count > 0);
            // A wrong code: the real-name part is still sent and logged, but the dialog stays
            // open.
            Do("type scale/Codenum/Input 0", "click btn_queding");
            RunUntil(() => Log.Contains("验证码错误") && Log.Contains("实名 张三 110101199001011234"));
            Assert.Contains("实名 张三 110101199001011234", Log);
            Assert.NotNull(UI.GetUI<UI_FangChenmi>());
            // Zeroed so the wait below ends only on the 5000 tickets from the bind answer.
            HallHandle.lTicket = 0;
            Do("type scale/Codenum/Input " + mServer.SmsCodes["13800138000"], "click btn_queding");
            RunUntil(() => HallHandle.lTicket == 5000);
            Assert.Contains("手机绑定成功", Log);
            Assert.Null(UI.GetUI<UI_FangChenmi>());
        }

        [Fact]
        public void PushedRealNameResultClosesOnlyOnSuccess()
        {
            bool notified = false;
            EventManager.AddEvent(GameEvent.Hall_UserInfoChange, data => notified = true);
            Open<UI_FangChenmi>();
            Do("type scale/real_name/Input 张三", "type scale/id_number/Input 110101199001011234");
            // A nonzero result keeps the dialog open and the name empty. Result 0 closes it,
            // stores the values typed above, sets the addiction state to 2 and raises
            // Hall_UserInfoChange.
            mServer.PushRealName(1, "认证失败");
            RunUntil(() => Log.Contains("认证失败"));
            Assert.NotNull(UI.GetUI<UI_FangChenmi>());
            Assert.Equal("", HallHandle.Compellation);
            mServer.PushRealName(0, "认证成功");
            RunUntil(() => UI.GetUI<UI_FangChenmi>() == null);
            Assert.Contains("认证成功", Log);
            Assert.Equal("张三", HallHandle.Compellation);
            Assert.Equal("110101199001011234", HallHandle.PassPortID);
            Assert.Equal(2, HallHandle.IsAddictionEnable);
            Assert.True(notified);
        }
    }
}
