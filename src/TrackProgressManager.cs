/*
 * Turns the player's position on a track into a progress fraction and keeps the player's
 * checkpoint index moving. SetTrack has to run first: it finds or spawns the car, gathers the
 * track's Checkpoint children and reverses them for flipped levels. It also stores each segment
 * length, each running distance and the loop length that CheckProgress divides by. Each Update
 * then calls CheckProgress, which may advance TrackProgressPlayer through SetLatestCheckPoint, and
 * passes the result back to the player.
 */
using UnityEngine;
using Cinemachine;
public class TrackProgressManager : MonoBehaviour
{
    [SerializeField] bool startToEnd = false;

    [SerializeField] float maxRadiusCheck;
    [SerializeField] float levelLength;
    /// <summary>
    /// This is the sum of squared segment lengths, including the closing one, not levelLength
    /// squared: segments 3, 4 and 5 give 50 rather than 144.
    /// </summary>
    float levelLengthSquared;
    public int checkpointCount { get { return checkPoints.Length; } }
    public float LevelLength { get { return levelLength; } }
    public float LevelLengthSquared { get { return levelLengthSquared; } }

    #region debug helper

    [Header("debug helper for me")]
    [SerializeField] float progress;
    #endregion


    public class CloseNode
    {
        public float sqrDistFromPlayer;
        public Transform transform;
        public CloseNode()
        {
            sqrDistFromPlayer = 0f;
            transform = null;
        }
        public CloseNode(Transform t, float dist)
        {

            sqrDistFromPlayer = dist;
            transform = t;
        }
    }
    [SerializeField] public TrackProgressPlayer player;
    [SerializeField] public Car car;
    [SerializeField] LineRenderer mapLineRenderer;
    public LineRenderer MapLineRenderer { get { return mapLineRenderer; } }
    [SerializeField] GameObject carCamera;

    [SerializeField] Material signMat;

    [SerializeField] GameObject canvas;

    /// <summary>
    /// Reverses the order of travel. For [A,B,C,D], an open track becomes [D,C,B,A]. A looped track
    /// becomes [A,D,C,B], so its start stays at index 0.
    /// </summary>
    private void FlipTrack(bool looped) {
        Checkpoint[] newCheckPoints = new Checkpoint[checkPoints.Length];
        int value = 0;
        if (!looped) {
            newCheckPoints[0] = checkPoints[checkPoints.Length - 1];
            value = 1;
        }
        else { newCheckPoints[0] = checkPoints[0]; }        
        for (int i = 1; i < newCheckPoints.Length; i++) {

            newCheckPoints[i] = checkPoints[checkPoints.Length - (i + value)];
        }
        checkPoints = newCheckPoints;
    }

    LevelController lController { get { return LevelController.Instance; } }
    TrackMap track;
    public TrackMap chosenTrack { get { return track; } }

    float wrongwayAlpha;

    Checkpoint[] checkPoints = new Checkpoint[0];
    public void SetTrack(TrackMap _track) //track setup data
    {
        track = _track;
        Transform trackParent = track.transform;
        // Reuses a TrackProgressPlayer already in the scene; otherwise instantiates the selected
        // car and takes its TrackProgressPlayer.
        player = FindObjectOfType<TrackProgressPlayer>();
        if (!player) {
            car = SetUpCar();
            player = car.GetComponent<TrackProgressPlayer>();
        }
        else {
            car = player.GetComponent<Car>();
        }

        float dist = 0;
        float queryDist = 0;

        checkPoints = trackParent.GetComponentsInChildren<Checkpoint>();
        Vector2 ts = signMat.mainTextureScale;
        // Taking Abs before applying the sign keeps repeated calls from toggling, so the sign
        // textures are mirrored on x exactly when the level is flipped.
        ts.x = Mathf.Abs(ts.x) * (lController.Flipped ? -1 : 1);
        signMat.mainTextureScale = ts;

        if (lController.Flipped) {
            FlipTrack(track.Looped);
        }
        // Each checkpoint gets its index as orderVal and is turned to face the next one. Segment
        // lengths accumulate into dist, so with points at 0, 10 and 30 along a line, checkpoints 1
        // and 2 get DistanceFromStart 10 and 30.
        for (int i = 0; i < checkpointCount; i++) {
            checkPoints[i].name = "checkPoint " + i;
            checkPoints[i].orderVal = i;

            if (i > 0) {
                float dst = (checkPoints[i].transform.position - checkPoints[i - 1].transform.position).magnitude;
                dist += dst;
                queryDist += Mathf.Pow(dst, 2);

                checkPoints[i].SetDistanceFromLastNode(dst);
                checkPoints[i].SetDistanceFromStart(dist);

                //LOOK AT NEXT CHECKPOINT FROM LAST TO DETERMINE FACING
                checkPoints[i - 1].transform.LookAt(checkPoints[i].transform);
            }
            else {
                // Checkpoint 0 takes the closing segment from the last checkpoint as its
                // DistanceFromLastNode, which CheckProgress uses once the player is past the last
                // node; its DistanceFromStart is not assigned here.
                float fst = (checkPoints[i].transform.position - checkPoints[checkpointCount - 1].transform.position).magnitude;
                checkPoints[i].SetDistanceFromLastNode(fst);

                //LOOK AT NEXT CHECKPOINT FROM LAST TO DETERMINE FACING
                checkPoints[checkpointCount - 1].transform.LookAt(checkPoints[i].transform);
            }
        }

        if (checkpointCount > 0) {
            // Adds the closing segment, so the line example gives 30 + 30 = 60, even for a track
            // that is not looped.
            levelLength = dist + (checkPoints[0].transform.position - checkPoints[checkpointCount - 1].transform.position).magnitude;
            levelLengthSquared = queryDist + (checkPoints[0].transform.position - checkPoints[checkpointCount - 1].transform.position).sqrMagnitude;
        }
        Checkpoint c;
        GetCheckpointAt(0, out c);
        player.SetTrackData(c.transform, checkpointCount);
        carCamera.GetComponentInChildren<CarCamera>().target = player.transform;
        CinemachineVirtualCamera cvc = carCamera.GetComponentInChildren<CinemachineVirtualCamera>();
        cvc.Follow = car.CameraFocus;
        cvc.LookAt = car.CameraFocus;
    }
    Car SetUpCar() {
        if (lController) {
            GameObject go = lController.SelectedCar;
            Car returnValue = Instantiate(go).GetComponent<Car>();
            return returnValue;
        }
        return null;
    }
    /// <summary>
    /// Wraps any index into range: with 5 checkpoints, 7 becomes 2 and -1 becomes 4. Returns false,
    /// with point null, when there are no checkpoints.
    /// </summary>
    public bool GetCheckpointAt(int index, out Checkpoint point) {
        point = null;
        if (checkpointCount > 0) {
            // Loops because GetCheckpointIndex maps a negative multiple of the count, such as -5
            // with 5 checkpoints, to 5, and a second pass is needed to reach 0.
            while (index < 0 || index >= checkpointCount) {
                index = GetCheckpointIndex(index, 0);
            }
            point = checkPoints[index];
            return true;
        }
        return false;
    }
    public void SetTransformToCheckPoint(Transform t, int index)
    {
        Checkpoint c;
        GetCheckpointAt(index, out c);
        t.position = c.transform.position;
        GetCheckpointAt(index + 1, out c);
        t.LookAt(c.transform);
    }
    public float GetCheckPointTime(int checkpointIndex)
    {
        if (checkpointCount == 0) { return 0; }

        checkpointIndex = GetCheckpointIndex(checkpointIndex, 0);

        // A positive bonus also spawns a floating "+ time" label under the canvas. The bonus is
        // returned either way, for the caller to add to its timer.
        if (checkPoints[checkpointIndex].TimeToAdd > 0) {

            TimeToAddText txt = ((GameObject)Instantiate(Resources.Load("Prefabs/Tracking System/TimeToAddText"), canvas.transform)).GetComponent<TimeToAddText>();
            txt.TimeText("+ " + Utilities.floatToTimeString(checkPoints[checkpointIndex].TimeToAdd));
        }

        return checkPoints[checkpointIndex].TimeToAdd;
    }
    public void FinishUI()
    {
        CarUI ui = FindObjectOfType<CarUI>();
        Debug.Log("finishing game");
        ui.StartCoroutine("ChangeUI");
    }
    private void Update() {
        if (!player) { return; }
        progress = CheckProgress(player);
        player.SetCurrentProgress(progress);

        // Ramps toward 1 while the car reports wrong way and toward 0 otherwise, at one unit per
        // second, clamped to 0..1.
        wrongwayAlpha += ((car.wrongway) ? 1 : -1) * Time.deltaTime;
        wrongwayAlpha = Mathf.Clamp01(wrongwayAlpha);
    }
    /// <summary>
    /// Adds change and wraps the result: with 5 checkpoints, 4 + 1 gives 0 and 0 - 1 gives 4.
    /// Returns 0 when there are no checkpoints.
    /// </summary>
    public int GetCheckpointIndex(int point, int change) {
        if (checkpointCount < 1) { return 0; }
        point += change;
        if (point >= checkpointCount)
            point %= checkpointCount;
        else if (point < 0) {
            point = checkpointCount - (Mathf.Abs(point) % checkpointCount);
        }
        return point;
    }
	private void SetUpCloseNodes(
	out CloseNode[] closeNodes,
	out float distBestWorst,
	out float distPlayerWorst,
	out int worstIndex,
	out int bestIndex,
	TrackProgressPlayer player) {

		// The pair is the player's latest checkpoint and the one after it. distBestWorst is the
		// squared gap between them, and distPlayerWorst is the squared distance from the player to
		// the farther one.
		closeNodes = CalcClosestBetweenTwoNodes(player.LatestCheckPoint, GetCheckpointIndex(player.LatestCheckPoint, 1), player.transform);

		distBestWorst = (closeNodes[0].transform.position - closeNodes[1].transform.position).sqrMagnitude;
		distPlayerWorst = (player.transform.position - closeNodes[1].transform.position).sqrMagnitude;
		worstIndex = closeNodes[1].transform.GetComponent<Checkpoint>().orderVal;
		bestIndex = closeNodes[0].transform.GetComponent<Checkpoint>().orderVal;

	}
    
	public float CheckProgress(TrackProgressPlayer player) {
        
		if (checkpointCount < 1) { return 0; }

		CloseNode[] closeNodes;
		float distBestWorst, distPlayerWorst;
		int worstIndex;
		int bestIndex;


		SetUpCloseNodes(out closeNodes, out distBestWorst, out distPlayerWorst, out worstIndex, out bestIndex, player);

		// The player is farther from the far node than the two nodes are from each other, so it
		// has left the span between them. The latest checkpoint then steps forward if the nearer
		// node lies ahead and backward if it lies behind.
		if (distBestWorst < distPlayerWorst) {
            // At the seam between the last checkpoint and 0, index 0 is renumbered to
            // checkpointCount so it counts as coming after the last one. With 10 checkpoints,
            // latest 9 and node 0 nearer, best becomes 10 and worst stays 9, so the step is +1.
            if (bestIndex == 0 && worstIndex == checkpointCount - 1) {
                bestIndex = checkpointCount;
            }
            else if (worstIndex == 0 && bestIndex == checkpointCount - 1) {
                worstIndex = checkpointCount;
            }
            int nextPoint = GetCheckpointIndex(player.LatestCheckPoint, (worstIndex < bestIndex) ? 1 : -1);
            float progressionBuffer = 120f;
            float sqdist;
            // The neighbour must lie within 120 units (compared squared, as 14400) before the
            // player's latest checkpoint changes.
            if ((sqdist = (checkPoints[nextPoint].transform.position - player.transform.position).sqrMagnitude) < Mathf.Pow(progressionBuffer, 2))
            {
                player.SetLatestCheckPoint(nextPoint);
                
            }
            SetUpCloseNodes(out closeNodes, out distBestWorst, out distPlayerWorst, out worstIndex, out bestIndex, player);
        }
		

		Checkpoint A = checkPoints[player.LatestCheckPoint];
		Checkpoint B = checkPoints[GetCheckpointIndex(player.LatestCheckPoint, 1)];

		float distToA = (A.transform.position - player.transform.position).sqrMagnitude;
		float distToB = (B.transform.position - player.transform.position).sqrMagnitude;
		float distQuery = distToA + distToB;

		// The ratio uses squared distances, so it is not linear. On a 20-unit segment with the
		// player 5 units past A, it is 25 / (25 + 225) = 0.1; at the midpoint it is 0.5.
		float ratio = Mathf.Clamp01(distToA / distQuery);

        // With A.DistanceFromStart 30, segment 20, LevelLength 60 and ratio 0.5, progress is (30 +
        // 10) / 60 ≈ 0.67. From the last checkpoint, B is checkpoint 0, and its closing segment
        // carries progress up to 1.
        float returnValue = (A.DistanceFromStart + (B.DistanceFromLastNode * ratio)) / LevelLength;
		return returnValue;
	}
    public void ReachedCheckpoint(int index)
    {
        if(checkpointCount < 1) { return; }
        index = GetCheckpointIndex(index, 0);
        checkPoints[index].ReachedPoint();
    }
    void OnDrawGizmos() {
    }
    private CloseNode[] CalcClosestBetweenTwoNodes(int orderVal1, int orderVal2, Transform player) {
        CloseNode[] NODE = new CloseNode[2];
        float distance1 = (checkPoints[orderVal1].transform.position - player.position).sqrMagnitude;
        float distance2 = (checkPoints[orderVal2].transform.position - player.position).sqrMagnitude;
        NODE[0] = (distance1 < distance2) ? new CloseNode(checkPoints[orderVal1].transform, distance1) : new CloseNode(checkPoints[orderVal2].transform, distance1);
        NODE[1] = (distance1 < distance2) ? new CloseNode(checkPoints[orderVal2].transform, distance1) : new CloseNode(checkPoints[orderVal1].transform, distance1);
        return NODE;
    }
    /// <summary>
    /// Inserts a node at j, shifting later entries one place right and dropping the last: [a,b,c]
    /// with x inserted at 1 becomes [a,x,b].
    /// </summary>
    private void AddNodeAtIndex(int j, ref CloseNode[] closestNodes, Transform t, float dist) {
        CloseNode next = new CloseNode(t, dist);
        for (; j < closestNodes.Length; j++) {
            CloseNode temp = closestNodes[j];
            closestNodes[j] = next;
            next = temp;
        }
    }
}
