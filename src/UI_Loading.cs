/*
 * Loading layer that shows a message and can close itself after a delay. lbMsg is found while
 * UI.EnterUI walks the nodes, so InitData must be called after the layer has been entered, as
 * MainEntrace.ShowLoad does.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Legend.Game
{
    public class UI_Loading : UILayer
    {
        private UILabel lbMsg;

        public override void OnNodeAsset(string name, Transform tf)
        {
            if (name == "lb_msg")
            {
                lbMsg = tf.GetComponent<UILabel>();
            }
        }

        //seconds为0时一直显示，直到关闭
        public void InitData(string text, float seconds, Action onTimeout)
        {
            // Throws if the layer has no node named lb_msg, because lbMsg is then still null.
            lbMsg.text = text;
            if (seconds > 0)
            {
                StartCoroutine(TimeOut(seconds, onTimeout));
            }
        }

        private IEnumerator TimeOut(float seconds, Action onTimeout)
        {
            yield return new WaitForSeconds(seconds);
            // The callback runs before Close, while the layer is still in the open list. With 2.5
            // seconds, both happen about 2.5 s after InitData.
            onTimeout();
            Close();
        }
    }
}
