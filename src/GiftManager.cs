/*
 * Describes the purchasable gift packs and looks one up by price. The list is read once with
 * LitJson from the GiftInfo text asset when GiftManager is first used.
 */
using System;
using LitJson;
using UnityEngine;

namespace Legend.Game
{
    public class GiftInfo
    {
        public bool FirstCharge;
        public string szProductID;
        public float fBuyPrice;
        public long lGold;
        public int cbMemberOrder;
        public int nMemberDays;
        public int[] wGoodsId;
        public int[] dwGoodsNum;
    }

    public static class GiftManager
    {
        private static readonly GiftInfo[] mGifts = JsonMapper.ToObject<GiftInfo[]>(Resources.Load<TextAsset>("GiftInfo").text);

        public static GiftInfo GetGiftInfoByPrice(int rmb)
        {
            // Compares the float price to the whole-number amount exactly, so 6 finds a pack
            // priced 6.0 but nothing matches 6.5. Returns the first match in file order, or null.
            return Array.Find(mGifts, gift => gift.fBuyPrice == rmb);
        }
    }
}
