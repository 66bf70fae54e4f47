// Stand-in for part of the Unity engine: UnityEngine.KeyCode (values as Unity's).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32
    }
}
