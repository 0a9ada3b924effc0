// Stand-in for the publisher SDK's singleton base (HM.HMSingleton): Instance finds the live
// component, or makes one on a new object that survives scene loads.
using UnityEngine;

namespace HM
{
    public class HMSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // A destroyed or dropped (EngineHost.Reset) instance compares equal to null.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (_instance == null)
                {
                    var holder = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(holder);
                    _instance = holder.AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}
