// Stand-in for NGUI's widgets and Spine's SkeletonAnimation: the state the project sets, no drawing.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UIInput : MonoBehaviour
{
    public string value = "";
    public string text { get { return value; } set { this.value = value; } }
}

public class UISprite : MonoBehaviour
{
    public string spriteName = "";
    public int width;
    public int height;
    public bool IsGray;

    // No renderer here to size the sprite from its atlas: the size stays as it is.
    public void MakePixelPerfect() { }
}

public class UIGrid : MonoBehaviour { }

public class UIEventListener : MonoBehaviour
{
    public Action<GameObject> onClick;

    public static UIEventListener Get(GameObject go)
    {
        return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour { }
}
