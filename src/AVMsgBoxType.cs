/// <summary>
/// Three message box kinds: a yes/no choice, a single OK, or a countdown.
/// </summary>
public enum AVMsgBoxType
{
    YES_NO,
    OK,
    COUNTDOWN
}
