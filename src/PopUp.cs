/// <summary>
/// Kinds of popup that can be shown, including ad, rating, track purchase and GDPR prompts.
/// </summary>
public enum PopUp
{
	NoAd,
	Enjoy,
	Rate,
	BuyTracks,
	WatchedAd,
	GDPR
}
