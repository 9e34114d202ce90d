/*
 * Shows gift packs by price tier and starts payment for the one selected. Price buttons call
 * OnLeftRmbSelect, which looks up the GiftInfo, fills the reward slots under giftItems and builds
 * CurPayItem, the pack that later payment calls read. Pay needs both real-name fields to be set
 * before PayOnOff asks the web interface which payment channels are on. Depending on the answer it
 * shows the channel panel, starts the SDK through StartPay, or opens a web checkout through
 * WXPayWeb. SDK results pass through TimeManager.AddCallThread before OnPayResult hands a finished
 * order to PayManager.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.IO;
using UnityEngine;
using Spine.Unity;
using Debuger;

namespace Legend.Game
{
    public class UI_Daily : UILayer
    {
        private GameObject rmbItems;
        private GameObject payItems;
        private GameObject giftItems;

        private GameObject sptnull;
        private GameObject btnpay;

        private UILabel moneyLabel;
        private GameObject giftPfb;
        /// <summary>
        /// Price of the highlighted tier. 0 means no tier has been highlighted yet, so there is no
        /// previous button to move back.
        /// </summary>
        private int lastselectrmb = 0;
        /// <summary>
        /// Set by PayOnOff from the wxapppay flag. It decides whether btn_wechat goes through the
        /// SDK or the web checkout, and it is false until PayOnOff has run.
        /// </summary>
        private bool is_wx_sdk = false;
        /// <summary>
        /// Holds the first query parameter of the checkout URL that WXPayWeb received.
        /// </summary>
        private string order_no;
        /// <summary>
        /// Pack built by OnLeftRmbSelect. It stays null until a tier with a GiftInfo is chosen, and
        /// while it is null StartPay does nothing.
        /// </summary>
        PayItemExtend CurPayItem;


        BagConfigList bagconf;

        /// <summary>
        /// Re-runs the selection for the remembered tier. If lastselectrmb already equals curIndex,
        /// only the pay button and spt_null are refreshed.
        /// </summary>
        public void InitData()
        {
            Debug.LogError("刷新礼包：：：" + curIndex);
            OnLeftRmbSelect("btn_" + curIndex);
        }

        public override void OnNodeLoad()
        {
            base.OnNodeLoad();
            // Item config list shared with UI_Bag. OnLeftRmbSelect searches its array to name and
            // draw goods rewards.
            bagconf = UI_Bag.mBagConfigList;
        }

        public override void OnNodeAsset(string name, Transform tf)
        {
            switch (name)
            {
                case "gift_info":
                    giftPfb = tf.gameObject;
                    break;
                case "rmb_items":
                    rmbItems = tf.gameObject;
                    break;
                case "pay_items":
                    payItems = tf.gameObject;
                    break;
                case "gift_items":
                    giftItems = tf.gameObject;
                    break;
                case "lb_money":
                    moneyLabel = tf.GetComponent<UILabel>();
                    break;
                case "spt_null":
                    sptnull = tf.gameObject;
                    break;
                case "btn_pay":
                    btnpay = tf.gameObject;
                    break;
            }
        }


        public override void OnButtonClick(GameObject obj)
        {
            switch (obj.name)
            {
                // Each price button carries its price in its name and goes through the same
                // selection path.
                case "btn_6":
                    OnLeftRmbSelect(obj.name);
                    break;
                case "btn_30":
                    OnLeftRmbSelect(obj.name);
                    break;
                case "btn_68":
                    OnLeftRmbSelect(obj.name);
                    break;
                case "btn_198":
                    OnLeftRmbSelect(obj.name);
                    break;
                case "btn_328":
                    OnLeftRmbSelect(obj.name);
                    break;
                case "btn_648":
                    OnLeftRmbSelect(obj.name);
                    break;
                case "btn_close":
                    Close();
                    break;
                case "btn_pay":
                    Pay();
                    break;
                case "btn_wechat":
                    // Before PayOnOff has set is_wx_sdk, this button always takes the web checkout
                    // path.
                    if (is_wx_sdk)
                    {
                        StartPay(PlatormEnum.Wechat);
                    }
                    else
                    {
                        WXPayWebModel model = new WXPayWebModel();
                        model.product_id = CurPayItem.szProductID;
                        model.account = HallHandle.Accounts;
                        model.money = CurPayItem.Price.ToString();

                        WXPayWeb(model);
                    }
                    break;
                case "btn_alipay":
                    StartPay(PlatormEnum.Alipay);
                    break;

            }
            AudioManager.PlayAudio(GameEnum.GameHall, "click");

        }


        /// <summary>
        /// Starts at 6 to match btn_6. Because it is static, the last chosen tier carries over to
        /// later instances and to InitData.
        /// </summary>
        static int curIndex = 6;

        private void OnLeftRmbSelect(string goname)
        {
            // Takes the price from the button name, so "btn_68" gives 68. A non-numeric suffix
            // makes int.Parse throw.
            int rmb = int.Parse(goname.Replace("btn_", ""));
            curIndex = rmb;
            GiftInfo info = GiftManager.GetGiftInfoByPrice(rmb);
            if (info != null)
            {
                // If info.FirstCharge is set, btn_pay is hidden and spt_null is shown; otherwise
                // the reverse. This runs before the early return, so it also updates when the same
                // tier is picked again.
                if (info.FirstCharge)
                {
                    btnpay.SetActive(false);
                    sptnull.SetActive(true);
                }
                else
                {
                    btnpay.SetActive(true);
                    sptnull.SetActive(false);
                }
            }
            // Picking the current tier again stops here. The slots and button offsets stay as they
            // are; without this return the button would move another 50 units.
            if (lastselectrmb == rmb)
            {
                return;
            }
            // Every slot is hidden before refilling, so slots left over from a larger pack do not
            // stay visible.
            for (int i = 0; i < giftItems.transform.childCount; i++)
            {
                giftItems.transform.GetChild(i).gameObject.SetActive(false);
            }

            if (info != null)
            {
                // count is the index of the next free slot. Slots are filled in this order:
                // membership, gold, then goods. GetChild throws if a pack has more rewards than
                // giftItems has children.
                byte count = 0;
                CurPayItem = new PayItemExtend()
                {
                    szProductID = info.szProductID,
                    Price = info.fBuyPrice,
                    Score = info.lGold,
                    MemberOrder = info.cbMemberOrder,
                    MemberDays = info.nMemberDays,
                    lProducts = new List<ProductInfo>()
                };
                // Membership is shown only when both order and days are non-zero. Order 1 and 2
                // get their own title and sprite; every other value gets the third pair.
                if (info.cbMemberOrder != 0 && info.nMemberDays != 0)
                {
                    Transform pos = giftItems.transform.GetChild(count);
                    pos.transform.Find("lb_title").GetComponent<UILabel>().text = info.cbMemberOrder == 1 ? "蓝钻" : (info.cbMemberOrder == 2 ? "黄钻" : "红钻");
                    pos.transform.Find("tex_info").GetComponent<UISprite>().spriteName = info.cbMemberOrder == 1 ? "vip1" : (info.cbMemberOrder == 2 ? "vip2" : "vip3");
                    pos.transform.Find("tex_info").GetComponent<UISprite>().MakePixelPerfect();
                    pos.transform.Find("lb_num").GetComponent<UILabel>().text = "X" + info.nMemberDays;
                    pos.gameObject.SetActive(true);
                    count++;
                }
                if (info.lGold != 0)
                {
                    string goldSprite = "万乐豆";
                    // The sprite name prefix depends on the gold amount. For example, 200000 is at
                    // least 170000 but below 340000, so it gets the 34 prefix; 900000 falls to the
                    // 170 prefix.
                    if (info.lGold < 170000)
                    {
                        goldSprite = 17 + goldSprite;
                    }
                    else if (info.lGold < 340000)
                    {
                        goldSprite = 34 + goldSprite;
                    }
                    else if (info.lGold < 850000)
                    {
                        goldSprite = 85 + goldSprite;
                    }
                    else
                    {
                        goldSprite = 170 + goldSprite;
                    }
                    Transform pos = giftItems.transform.GetChild(count);
                    pos.transform.Find("lb_title").GetComponent<UILabel>().text = "乐豆";
                    pos.transform.Find("tex_info").GetComponent<UISprite>().spriteName = goldSprite;
                    pos.transform.Find("tex_info").GetComponent<UISprite>().MakePixelPerfect();
                    pos.transform.Find("lb_num").GetComponent<UILabel>().text = "X" + info.lGold;
                    pos.gameObject.SetActive(true);
                    count++;
                }
                for (int i = 0; i < info.wGoodsId.Length; i++)
                {
                    // wGoodsId and dwGoodsNum are read in parallel by index. A pair is skipped if
                    // either its id or its count is zero.
                    if (info.wGoodsId[i] != 0 && info.dwGoodsNum[i] != 0)
                    {
                        BagConfigItem itemConfig = null;

                        for (int n = 0; n < bagconf.array.Length; n++)
                        {
                            if (bagconf.array[n].itemID == info.wGoodsId[i])
                            {
                                itemConfig = bagconf.array[n];
                                break;
                            }
                        }
                        // A goods id missing from bagconf ends the whole method. Later slots stay
                        // hidden, CurPayItem keeps only the goods added so far, and the highlight
                        // and money label are not updated.
                        if (itemConfig == null)
                        {
                            Debug.Log("未找到背包物品：" + info.wGoodsId[i]);
                            return;
                        }

                        Transform pos = giftItems.transform.GetChild(count);
                        pos.transform.Find("lb_title").GetComponent<UILabel>().text = itemConfig.itemName;
                        pos.transform.Find("lb_num").GetComponent<UILabel>().text = "X" + info.dwGoodsNum[i];
                        UISprite sp = pos.transform.Find("tex_info").GetComponent<UISprite>();
                        sp.spriteName = itemConfig.spriteName;
                        // Item 114 gets a fixed 145x73 size; every other item uses its sprite's
                        // native size.
                        if (itemConfig.itemID == 114)
                        {
                            sp.width = 145;
                            sp.height = 73;
                        }
                        else
                        {
                            sp.MakePixelPerfect();
                        }
                        pos.gameObject.SetActive(true);
                        count++;

                        // Only goods go into lProducts. Membership and gold travel in CurPayItem's
                        // own fields.
                        CurPayItem.lProducts.Add(new ProductInfo()
                        {
                            PID = info.wGoodsId[i],
                            PNum = info.dwGoodsNum[i],
                        });
                    }
                }
            }
            // The previous button moves back 50 units and its Spine animation is hidden. This
            // reverses the 50-unit left shift and the animation applied when that button was
            // selected.
            if (lastselectrmb != 0)
            {
                rmbItems.transform.Find("btn_" + lastselectrmb).transform.localPosition += new Vector3(50, 0, 0);
                rmbItems.transform.Find("btn_" + lastselectrmb).transform.GetComponentInChildren<SkeletonAnimation>(true).gameObject.SetActive(false);
            }
            // goname must match a child of rmbItems, or Find returns null here.
            rmbItems.transform.Find(goname).transform.localPosition += new Vector3(-50, 0, 0);
            rmbItems.transform.Find(goname).transform.GetComponentInChildren<SkeletonAnimation>(true).gameObject.SetActive(true);


            lastselectrmb = rmb;
            moneyLabel.text = lastselectrmb.ToString();
        }

        private void Pay()
        {

            // If either real-name field is empty, the UI_FangChenmi layer opens instead of a
            // payment.
            if (string.IsNullOrEmpty(HallHandle.Compellation) || string.IsNullOrEmpty(HallHandle.PassPortID))
            {
                UI.EnterUI<UI_FangChenmi>(GameEnum.GameHall);
                return;
            }
            PayOnOff();
        }
        private void PayOnOff()
        {
            // The last six digits of DateTime ticks are used as the time field; ticks ending in
            // 123456 give "123456". The same value goes into the sign and into the URL.
            string random_str = DateTime.Now.Ticks.ToString();
            random_str = random_str.Substring(random_str.Length - 6, 6);
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("method", "onoff");
            param.Add("service", "Pay");
            param.Add("time", random_str);
            // The sign covers method, service and time, so the query string below must carry
            // exactly these values.
            string sign = GameUtils.makeSign(param, "PAY_SIGN_KEY_PLACEHOLDER");

            string data = string.Format("?action={0}&service={1}&method={2}&sign={3}&time={4}", "PayOnOff", "Pay", "onoff", sign, random_str);

            string url = GameParams.Instance.InterfaceURL + data;
            Debug.Log(">> " + url);
            // SendHttpRequest returns the body directly, so the channel decision runs in this same
            // call.
            string responseBody = HttpRequestUtils.SendHttpRequest(url);

            Debug.Log("<< " + responseBody);
            HttpResponseModel<SC_ControlResponse> resObj = JsonUtility.FromJson<HttpResponseModel<SC_ControlResponse>>(responseBody);
            // The flags choose the flow. wxpay or wxapppay together with alipay shows the channel
            // panel. Only alipay starts the Alipay SDK. wxapppay without alipay starts the Wechat
            // SDK. wxpay alone opens the web checkout. If every flag is 0, nothing happens.
            is_wx_sdk = resObj.data.wxapppay == 1;
            if ((resObj.data.wxpay == 1 || resObj.data.wxapppay == 1) && resObj.data.alipay == 1)
            {
                payItems.SetActive(true);
            }
            else if (resObj.data.wxpay == 0 && resObj.data.wxapppay == 0 && resObj.data.alipay == 1)
            {
                StartPay(PlatormEnum.Alipay);
            }
            else if (resObj.data.wxapppay == 1 && resObj.data.alipay == 0)
            {
                StartPay(PlatormEnum.Wechat);
            }
            else if (resObj.data.wxpay == 1 && resObj.data.alipay == 0)
            {
                WXPayWebModel model = new WXPayWebModel();
                model.product_id = CurPayItem.szProductID;
                model.account = HallHandle.Accounts;
                model.money = CurPayItem.Price.ToString();

                WXPayWeb(model);
            }
        }
        //网页支付调起接口
        private void WXPayWeb(WXPayWebModel model)
        {
            // Same six-digit tick scheme as PayOnOff; it is used for both the sign and the body's
            // time field.
            string random_str = DateTime.Now.Ticks.ToString();
            random_str = random_str.Substring(random_str.Length - 6, 6);
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("account", model.account);
            param.Add("method", "wechat");
            param.Add("money", model.money);
            param.Add("product_id", model.product_id);
            param.Add("service", "Pay");
            param.Add("time", random_str);
            // The signed keys match the JSON body fields below, so the sign must be built from the
            // same values that are sent.
            string sign = GameUtils.makeSign(param, "PAY_SIGN_KEY_PLACEHOLDER");

            //将sign记录日志
            Debug.Log(sign);

            string url = GameParams.Instance.InterfaceURL;

            HttpRequestUtils.MethodToAccessSSL();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";

            var body = new WXPayWebSign()
            {
                service = "Pay",
                method = "wechat",
                product_id = model.product_id,
                account = model.account,
                money = model.money,
                sign = sign,
                time = random_str,
            };
            string paramJson = JsonUtility.ToJson(body);

            byte[] data = Encoding.Default.GetBytes(paramJson);
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            // GetResponse blocks until the server answers, and the checkout URL is read from its
            // JSON data field.
            using (Stream stream = request.GetResponse().GetResponseStream())
            {
                string responseBody = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                Debug.Log(responseBody);

                HttpResponseModel<SC_PayResponse> resObj = JsonUtility.FromJson<HttpResponseModel<SC_PayResponse>>(responseBody);
                Debug.Log("前往支付：" + resObj.data.url);
                // Keeps the text between the first '?' and the next '&'; "...?order=1&x=2" gives
                // "order=1". Indexing [1] throws if the URL has no '?'.
                order_no = resObj.data.url.Split('?')[1].Split('&')[0];
                Application.OpenURL(resObj.data.url);
            }

        }

        private void StartPay(PlatormEnum payType)
        {
            if (CurPayItem == null)
                return;
            MainEntrace.Instance.ShowLoad("支付中...");
            // Stored in PayManager.mPreOrder so that OnPayResult records the pack that was paid,
            // even if a new tier changes CurPayItem in the meantime.
            PayManager.mPreOrder = CurPayItem;
            SingleTon<SDKMgr>.Instance.StartPay(delegate (int err_code)
            {
                // The SDK callback passes its result through TimeManager.AddCallThread, and the
                // loading layer is hidden and the result handled only inside that call.
                TimeManager.AddCallThread(delegate ()
                {
                    MainEntrace.Instance.HideLoad();
                    LogMgr.LogError("pay_result_code:" + err_code);
                    OnPayResult(err_code);
                }
                );
            }
            , CurPayItem, HallHandle.Accounts, payType);

        }


        private void OnPayResult(int code)
        {
            // On 0, a new loading message stays up while PayManager records the order. On -1 the
            // cancel is only logged, and any other code does nothing.
            if (code == 0)
            {
                MainEntrace.Instance.ShowLoad("支付确认中...");
                PayManager.AddFinishOrder(PayManager.mPreOrder);
            }
            else if (code == -1)
            {
                LogMgr.Log("用户取消支付");
            }
        }
    }

}
