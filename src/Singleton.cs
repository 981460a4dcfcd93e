/*
 * Keeps one shared instance of component type T: Instance finds or creates it on demand, and Awake
 * records the first instance, keeps it across scene loads and destroys any other.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component {
    private static T instance;

    public static T Instance {
        get {
            if (instance == null) {
                instance = FindFirstObjectByType<T>();
                // No T exists in the scene, so a new GameObject named after the type is made to
                // hold one.
                if (instance == null) {
                    GameObject singleton = new();
                    singleton.name = typeof(T).Name;
                    instance = singleton.AddComponent<T>();
                }
            }

            return instance;
        }
    }

    public virtual void Awake() {
        if (instance == null) {
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else {
            Destroy(gameObject);
        }
    }
}
