/*
 * Base class for UI layers. LoadNodes walks every node below the layer, offers each one to
 * OnNodeAsset, and routes clicks on nodes that have a BoxCollider to OnButtonClick. Subclasses
 * override the hooks. Close ends the layer by calling OnExit, removing it from UI's open list and
 * destroying its object.
 */
using UnityEngine;

namespace Legend.Game
{
    public class UILayer : MonoBehaviour
    {
        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void OnNodeLoad()
        {
        }

        public virtual void OnNodeAsset(string name, Transform tf)
        {
        }

        public virtual void OnButtonClick(GameObject obj)
        {
            // An override that does not call base loses the click sound.
            AudioManager.PlayAudio(GameEnum.GameHall, "click");
        }

        public void LoadNodes(Transform tf)
        {
            // Depth-first, parent before children; the root passed in is not itself offered.
            for (int i = 0; i < tf.childCount; i++)
            {
                Transform child = tf.GetChild(i);
                OnNodeAsset(child.name, child);
                if (child.GetComponent<BoxCollider>() != null)
                {
                    // Replaces any click handler already set on that node.
                    UIEventListener.Get(child.gameObject).onClick = OnButtonClick;
                }
                LoadNodes(child);
            }
        }

        public void Close()
        {
            OnExit();
            UI.mOpenList.Remove(this);
            Destroy(gameObject);
        }
    }
}
