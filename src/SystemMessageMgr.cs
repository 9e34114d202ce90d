/*
 * Writes system message boxes and dialogs to the log, each tagged with its kind. It is a component
 * reached through MonoSingleTon, as WndManager does.
 */
using UnityEngine;

namespace Legend.Game
{
    //这里没有消息框预制体：消息打印出来
    public class SystemMessageMgr : MonoBehaviour
    {
        public void ShowMessageBox(string text, int type)
        {
            Debug.Log("[MessageBox] " + text);
        }

        public void DialogShow(string text)
        {
            Debug.Log("[Dialog] " + text);
        }
    }
}
