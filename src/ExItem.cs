/*
 * Fills one shop list entry from an exchange item, writing its name, price and icon sprite into
 * child widgets found by name.
 */
using UnityEngine;

namespace Legend.Game
{
    //兑换商品
    public class ExItem : MonoBehaviour
    {
        public void SetData(ExchangeItem item)
        {
            // Transform.Find with a plain name looks only at direct children. Each of these nodes
            // must sit right under this object, or the lookup gives null and the line throws.
            transform.Find("lb_name").GetComponent<UILabel>().text = item.name;
            transform.Find("lb_price").GetComponent<UILabel>().text = item.price.ToString();
            transform.Find("spt_icon").GetComponent<UISprite>().spriteName = item.icon;
        }
    }
}
