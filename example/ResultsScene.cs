// FinishedTrack as the editor holds it: a camera and the results canvas with EndPanel (result
// texts, the track's stars, next/retry/garage buttons). LevelController calls EndPanel.UpdateWin.
using UnityEngine;

static class ResultsScene
{
    public static void Build()
    {
        Ui.SceneRoots.Clear();

        GameObject camera = Ui.Root("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();

        GameObject canvas = Ui.Root("ResultsCanvas");
        canvas.AddComponent<Canvas>();
        GameObject panel = Ui.Panel(canvas.transform, "EndPanel");
        EndPanel end = panel.AddComponent<EndPanel>();
        Ui.Set(end, "topBarText", Ui.Text(panel.transform, "TopBarText"));
        Ui.Set(end, "trackText", Ui.Text(panel.transform, "TrackText"));
        Ui.Set(end, "tPanel", TitleScene.StarsPanel(panel.transform));
        Ui.Button(panel.transform, "NextButton", "NEXT", end.LoadTracks);
        Ui.Button(panel.transform, "RetryButton", "RETRY", end.Retry);
        Ui.Button(panel.transform, "GarageButton", "GARAGE", end.LoadGarage);

        Ui.Activate(camera, canvas);
    }
}
