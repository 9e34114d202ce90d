/*
 * Gives one lazily created component of type T. The first read of Instance makes a new GameObject
 * named after the type and adds the component to it. TimeManager and SystemMessageMgr are reached
 * this way.
 */
using UnityEngine;

namespace Legend.Game
{
    public class MonoSingleTon<T> where T : MonoBehaviour
    {
        private static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return mInstance;
            }
        }
    }
}
