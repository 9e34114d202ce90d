/*
 * Loads the game settings (interface URL, server address and port, user id) once, from a JSON text
 * asset in Resources, the first time the class is used.
 */
using UnityEngine;

namespace Legend.Game
{
    //配置：Resources/GameParams
    public class GameParams
    {
        /// <summary>
        /// JsonUtility fills public fields by matching name. If the asset is missing, .text throws
        /// and the first access fails with a TypeInitializationException.
        /// </summary>
        public static readonly GameParams Instance = JsonUtility.FromJson<GameParams>(Resources.Load<TextAsset>("GameParams").text);

        public string InterfaceURL;
        public string ServerIP;
        public int ServerPort;
        public uint UserID;
    }
}
