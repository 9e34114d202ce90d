// Stand-in for the payment SDK (a billing service): it never takes money, so it answers unpaid (-1).
// Only a test's own call may set Paid; the answer comes from another thread, as the SDK's does.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Legend.Game
{
    public class SDKMgr
    {
        public bool Paid;

        public void StartPay(Action<int> callback, PayItemExtend item, string account, PlatormEnum type)
        {
            Debug.Log("[SDK] " + type + " pay " + item.szProductID + " " + item.Price + " for " + account);
            Task.Run(() => callback(Paid ? 0 : -1));
        }
    }
}
