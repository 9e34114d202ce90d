/*
 * Reads the bag's item table once from the BagConfig text asset into a static list of id, name and
 * sprite entries.
 */
using UnityEngine;

namespace Legend.Game
{
    public class BagConfigItem
    {
        public int itemID;
        public string itemName;
        public string spriteName;
    }

    public class BagConfigList
    {
        /// <summary>
        /// JsonUtility cannot read a bare top-level array, so the file keeps its items under an
        /// "array" member of an object.
        /// </summary>
        public BagConfigItem[] array;
    }

    public class UI_Bag
    {
        public static BagConfigList mBagConfigList = JsonUtility.FromJson<BagConfigList>(Resources.Load<TextAsset>("BagConfig").text);
    }
}
