/// <summary>
/// Raised when new house-ad data has been read, from the server or from the cache.
/// </summary>
public delegate void EventAdData();
