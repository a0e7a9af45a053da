using UnityEngine;

namespace LANRIDOR
{
    /// <summary>
    /// Awake stores the instance in _instance; Instance falls back to the one in the scene.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<T>();

                return _instance;
            }
        }

        protected virtual void Awake()
        {
            _instance = this as T;
        }
    }
}
