/// <summary>
/// Raised when the image of the house ad in slotId is ready.
/// </summary>
public delegate void EventAdImage(string slotId);
