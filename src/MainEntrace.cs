/*
 * Boot component. Awake records the instance, starts TimeManager so that server replies queued by
 * the receive thread run each frame, takes the user id from GameParams and asks the server for
 * that user's profile. ShowLoad and HideLoad open and close the hall's loading layer.
 */
using UnityEngine;

namespace Legend.Game
{
    //启动入口
    public class MainEntrace : MonoBehaviour
    {
        public static MainEntrace Instance;

        private void Awake()
        {
            Instance = this;
            // Reading Instance creates the TimeManager object on first use. Without it, queued
            // dispatches of server replies would never run.
            MonoSingleTon<TimeManager>.Instance.enabled = true;
            //登录不在这里重做
            HallHandle.UserID = GameParams.Instance.UserID;
            HallHandle.QueryIndividualInfo();
        }

        public void ShowLoad(string text)
        {
            // Zero seconds keeps the layer up until HideLoad, so no timeout callback is needed.
            UI.EnterUI<UI_Loading>(GameEnum.GameHall).InitData(text, 0, null);
        }

        public void HideLoad()
        {
            // Closes only the most recently opened loading layer. Others opened by repeated
            // ShowLoad calls stay open.
            UI_Loading ld = UI.GetUI<UI_Loading>();
            if (ld != null)
            {
                ld.Close();
            }
        }
    }
}
