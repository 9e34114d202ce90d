/*
 * Opens UI layers and keeps the open ones in a list, in opening order. EnterUI loads the layer's
 * object from Resources under the game's folder, attaches the layer component and registers it. It
 * then lets the layer collect nodes and wire clicks, and calls OnNodeLoad and OnEnter.
 * UILayer.Close takes the layer off the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Legend.Game
{
    public enum GameEnum
    {
        GameHall,
    }

    public static class UI
    {
        public static readonly List<UILayer> mOpenList = new List<UILayer>();

        public static T EnterUI<T>(GameEnum game) where T : UILayer
        {
            // The path is the game name then the type name, e.g. GameHall/UI_Loading. A missing
            // asset gives null, and AddComponent then throws.
            GameObject go = Resources.Load<GameObject>(game + "/" + typeof(T).Name);
            T layer = go.AddComponent<T>();
            mOpenList.Add(layer);
            layer.LoadNodes(go.transform);
            layer.OnNodeLoad();
            layer.OnEnter();
            return layer;
        }

        public static T GetUI<T>() where T : UILayer
        {
            // Returns the newest open layer of that type, or null when none is open.
            return mOpenList.OfType<T>().LastOrDefault();
        }
    }
}
