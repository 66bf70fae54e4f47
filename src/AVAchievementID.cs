/// <summary>
/// An achievement's ids on each store's game service, what moves it (type), the progress that
/// unlocks it (target) and whether its progress starts again after every race (oneRun).
/// </summary>
[System.Serializable]
public class AVAchievementID
{
    /// <summary>
    /// Keys.json names these by their text, so renaming one breaks the data.
    /// </summary>
    public enum AchievementType
    {
        Stars,
        WinGames,
        TripleStar,
        RaceFive,
        RaceTen,
        RaceFifteen,
        Tutorial
    }

    public string Name;
    public string AndroidID;
    public string iOSID;
    public string AmazonID;
    public AchievementType type;
    public int target;
    public bool oneRun;
}
