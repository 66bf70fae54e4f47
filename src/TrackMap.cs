using UnityEngine;

/// <summary>
/// Marks one track layout inside a map prefab. TrackNum matches the trackID of the game data, and
/// the Checkpoint children below it give the driving order.
/// </summary>
public class TrackMap : MonoBehaviour
{
    [SerializeField] int trackNum;
    /// <summary>
    /// A looped track keeps checkpoint 0 as the start when mirrored; an open one starts from its end.
    /// </summary>
    [SerializeField] bool looped = true;

    public int TrackNum
    {
        get
        {
            return trackNum;
        }
    }

    public bool Looped
    {
        get
        {
            return looped;
        }
    }
}
