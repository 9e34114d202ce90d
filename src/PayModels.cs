/*
 * Data shapes for payments: the platform choice, the product lines of an order, the purchasable
 * item, and the bodies sent to and received from the pay web interface. The control response holds
 * one switch value per pay method, and the pay response holds a url.
 */
using System.Collections.Generic;

namespace Legend.Game
{
    public enum PlatormEnum
    {
        Wechat,
        Alipay,
    }

    public class ProductInfo
    {
        public int PID;
        public int PNum;
    }

    public class PayItemExtend
    {
        public string szProductID;
        public float Price;
        public long Score;
        public int MemberOrder;
        public int MemberDays;
        public List<ProductInfo> lProducts;
    }

    public class WXPayWebModel
    {
        public string product_id;
        public string account;
        public string money;
    }

    /// <summary>
    /// Carries the same order fields as WXPayWebModel, plus service, method, time and a signature.
    /// </summary>
    public class WXPayWebSign
    {
        public string service;
        public string method;
        public string product_id;
        public string account;
        public string money;
        public string sign;
        public string time;
    }

    /// <summary>
    /// Maps only the data member of a response; any other members in the JSON are not captured.
    /// </summary>
    public class HttpResponseModel<T>
    {
        public T data;
    }

    public class SC_ControlResponse
    {
        public int wxpay;
        public int wxapppay;
        public int alipay;
    }

    public class SC_PayResponse
    {
        public string url;
    }
}
