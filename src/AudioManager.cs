/*
 * Turns a sound request into one log line of game and clip name, such as GameHall/click from
 * UILayer's button clicks.
 */
using UnityEngine;

namespace Legend.Game
{
    public static class AudioManager
    {
        //这里没有声卡：只打印播放的音效
        public static void PlayAudio(GameEnum game, string name)
        {
            Debug.Log("[Audio] " + game + "/" + name);
        }
    }
}
