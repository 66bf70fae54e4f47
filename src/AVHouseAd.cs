using UnityEngine;

/// <summary>
/// One house advert as read from the ad list. image stays null until the picture has been
/// downloaded or read from the cache.
/// </summary>
public class AVHouseAd
{
    public string slotId;
    public int updateTime;
    public string adURL;
    public string imageURL;
    public bool HD;
    public float x;
    public float y;
    public bool active;
    public Texture2D image;
    /// <summary>
    /// A default advert is what its slot shows when the slot has no other advert.
    /// </summary>
    public bool defaultAd;
}
