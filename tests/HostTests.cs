/*
 * Checks the title screen of a fresh install. It then finishes a race on the first track, quits,
 * and starts again on the same folder to show that the saved best lap replaces N/A.
 */
using Xunit;

public class HostTests
{
    [Fact]
    public void TitleScreenShowsTheFirstTrackAndASecondStartReadsTheSaveBack()
    {
        string folder = Host.Start();
        string screen = Host.Type("screen");
        Assert.Contains("scene TitleScene", screen);
        Assert.Contains("text TrackText: RESERVOIR RALLY", screen);
        Assert.Contains("BEST LAP: N/A", screen);
        Assert.Contains("text StarCount: 0", screen);
        Assert.Contains("button LeftArrow disabled", screen);
        Assert.Contains("button RightArrow tappable", screen);

        // Five seconds of frames and then 40 s of driving carry the race through to the results
        // scene.
        Host.Type("tap SelectTrackButton", "wait 5", "drive 40");
        Assert.Contains("scene FinishedTrack", Host.Type("screen"));
        UnityEngine.EngineHost.Quit();

        Host.Start(folder);
        Assert.DoesNotContain("BEST LAP: N/A", Host.Type("screen"));
    }
}
