/*
 * Tracks the order currently being paid and appends completed orders to a list that lasts for the
 * session.
 */
using System.Collections.Generic;

namespace Legend.Game
{
    public static class PayManager
    {
        //正在支付的订单
        public static PayItemExtend mPreOrder;
        public static readonly List<PayItemExtend> mFinishOrders = new List<PayItemExtend>();

        public static void AddFinishOrder(PayItemExtend order)
        {
            // No duplicate check, so the same order added twice appears twice.
            mFinishOrders.Add(order);
        }
    }
}
