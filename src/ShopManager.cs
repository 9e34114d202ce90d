/*
 * Loads the exchange shop catalogue once from the ExchangeList text asset and hands out the items
 * of one category.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Legend.Game
{
    public class ExchangeItem
    {
        public int type;
        public string name;
        public int price;
        public string icon;
    }

    public static class ShopManager
    {
        private static readonly ExchangeItem[] mItems = JsonMapper.ToObject<ExchangeItem[]>(Resources.Load<TextAsset>("ExchangeList").text);

        public static List<ExchangeItem> GetExchangeList(int type)
        {
            // Returns a new list in file order, empty when no item has that type. The items are
            // the shared loaded objects, so changing one changes it for every later call.
            return new List<ExchangeItem>(Array.FindAll(mItems, item => item.type == type));
        }
    }
}
