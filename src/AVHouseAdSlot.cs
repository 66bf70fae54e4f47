using System.Collections.Generic;

/// <summary>
/// The adverts of one slot. GetNextAdvert hands them out in turn and starts again after the last;
/// with no advert added it gives the default advert (which may be null).
/// </summary>
public class AVHouseAdSlot
{
    private List<AVHouseAd> adverts = new List<AVHouseAd>();
    private int nextIndex = 0;

    public string Name { get; set; }

    public AVHouseAd DefaultAdvert { get; set; }

    public void AddAdvert(AVHouseAd advert)
    {
        adverts.Add(advert);
    }

    /// <summary>
    /// Reverses the order of the adverts and starts the turn again from the new first one.
    /// </summary>
    public void Reverse()
    {
        adverts.Reverse();
        nextIndex = 0;
    }

    public AVHouseAd GetNextAdvert()
    {
        if (adverts.Count == 0)
        {
            return DefaultAdvert;
        }

        if (nextIndex >= adverts.Count)
        {
            nextIndex = 0;
        }
        AVHouseAd advert = adverts[nextIndex];
        nextIndex = (nextIndex + 1) % adverts.Count;
        return advert;
    }
}
