// Stand-in for part of the Unity engine: UnityEngine.MonoBehaviour, the base of the game's scripts.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield now, then on in the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineRunner.Start(this, routine);
        }

        /// <summary>Starts the coroutine method of that name (any visibility, no parameter).</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutineByName(methodName, null, false);
        }

        /// <summary>Starts the coroutine method of that name with its one parameter.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            return StartCoroutineByName(methodName, value, true);
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.StopAll(this);
        }

        Coroutine StartCoroutineByName(string methodName, object value, bool withValue)
        {
            for (System.Type type = GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
                        continue;
                    int count = method.GetParameters().Length;
                    if (count > 1 || (count == 0 && withValue && value != null))
                        continue;
                    object[] args = count == 1 ? new object[] { value } : null;
                    IEnumerator routine;
                    try
                    {
                        routine = (IEnumerator)method.Invoke(this, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                        return null;
                    }
                    return StartCoroutine(routine);
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
    }
}
