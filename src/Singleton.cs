using UnityEngine;

/// <summary>
/// Base for behaviours that exist once. Instance finds the live one in the scene, or makes a new
/// GameObject holding T when there is none. Create runs once, from Start or from whoever needs the
/// object ready earlier.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    protected bool created = false;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            if (instance == null)
            {
                // AddComponent wakes the new object at once, so it is usable on return.
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }

    public virtual void Create()
    {
        created = true;
    }

    protected virtual void Start()
    {
        Create();
    }

    protected virtual void OnDestroy()
    {
        // Only the remembered object clears the reference, so a destroyed duplicate leaves it be.
        if (instance == this)
        {
            instance = null;
        }
    }
}
