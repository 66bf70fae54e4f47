/// <summary>
/// A leaderboard's name and its id on each store's game service.
/// </summary>
[System.Serializable]
public class AVLeaderboardID
{
    public string Name;
    public string AndroidID;
    public string iOSID;
    public string AmazonID;
}
