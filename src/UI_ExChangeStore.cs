/*
 * Lists the items the player can exchange, next to their ticket balance. OnEnter writes
 * HallHandle.lTicket to the label and calls RefreshData. RefreshData asks
 * ShopManager.GetExchangeList(1) for entries and clones the Item template under the grid once per
 * entry. Each clone gets its entry through its ExItem component.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Legend.Game
{
    public class UI_ExChangeStore : UILayer
    {
        public UILabel ticketLabel;
        List<ExchangeItem> exchangeItems;
        public GameObject Item;
        public UIGrid grid;

        public override void OnEnter()
        {
            ticketLabel.text = HallHandle.lTicket.ToString();
            RefreshData();
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshData()
        {
            exchangeItems = ShopManager.GetExchangeList(1);
            Debug.LogError("exchangeItems" + exchangeItems.Count);
            for (int i = 0; i < exchangeItems.Count; i++)
            {
                // Each clone starts at local zero with unit scale. Placing it is left to the grid,
                // which is enabled after the loop.
                GameObject itemPrefab = Instantiate(Item, grid.transform);
                itemPrefab.transform.localPosition = Vector3.zero;
                itemPrefab.transform.localScale = Vector3.one;
                itemPrefab.GetComponent<ExItem>().SetData(exchangeItems[i]);
            }
            grid.enabled = true;
        }

        public override void OnNodeAsset(string name, Transform tf)
        {
            switch (name)
            {
                case "TickLabel":
                    ticketLabel = tf.GetComponent<UILabel>();
                    break;
                case "Item":
                    Item = tf.gameObject;
                    break;
                case "Grid":
                    grid = tf.GetComponent<UIGrid>();
                    break;
            }
        }

        public override void OnButtonClick(GameObject obj)
        {
            // Every button except Mask goes through the base handler first; CloseButton then
            // closes the layer.
            if (obj.name != "Mask")
            {
                base.OnButtonClick(obj);
            }
            switch (obj.name)
            {
                case "CloseButton":
                    Close();
                    break;
            }
        }
        public override void OnExit()
        {

        }

    }
}
