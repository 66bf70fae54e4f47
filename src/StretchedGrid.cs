/*
 * Sizes every cell of the attached GridLayoutGroup to width by height and sets the
 * ContentSizeFitter to its minimum size. With a stretch flag set and stretchContent assigned, that
 * dimension is read from the target's rect. Awake, Start and Update each re-read these dimensions
 * and call UpdateCellSize, so cells track the target every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup),typeof(ContentSizeFitter))]
public class StretchedGrid : MonoBehaviour {

    ContentSizeFitter fitter;
    GridLayoutGroup gridLayout;
    public RectTransform stretchContent;
    public bool stretchHeight;
    public float height;
    public bool stretchWidth;
    public float width;

    // Use this for initialization
    void Awake()
    {
        // If stretchHeight is set but stretchContent is unassigned, height keeps its inspector
        // value.
        height = stretchHeight == true && stretchContent ? stretchContent.rect.height : height;
        width = stretchWidth == true && stretchContent ? stretchContent.rect.width : width;
        UpdateCellSize();
        Debug.Log("awake stretch grid");
    }

    // Use this for initialization
    void Start () {
        height = stretchHeight == true && stretchContent ? stretchContent.rect.height : height;
        width = stretchWidth == true && stretchContent ? stretchContent.rect.width : width;
        UpdateCellSize();
	}
	
	// Update is called once per frame
	void Update () {
        height = stretchHeight == true && stretchContent ? stretchContent.rect.height : height;
        width = stretchWidth == true && stretchContent ? stretchContent.rect.width : width;
        UpdateCellSize();
    }

    public void UpdateCellSize()
    {
        // A missing target with either stretch flag set skips all changes; with both flags off,
        // the fixed width and height still apply.
        if (!stretchContent) 
        {
            if (stretchHeight || stretchWidth)
            {
                return;
            }
        }
        
	    // Fetched once and cached; RequireComponent keeps both components on this object.
	    if (!fitter)
        {
            fitter = GetComponent<ContentSizeFitter>();
        }
        if (!gridLayout)
        {
            gridLayout = GetComponent<GridLayoutGroup>();
        }

        Vector2 size = gridLayout.cellSize;
        size.x = width;
        size.y = height;
        gridLayout.cellSize = size;
        fitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;
        fitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
    }

    private void OnGUI()
    {
        // gridLayout stays null until UpdateCellSize gets past its early return, so nothing is
        // reapplied before then.
        if (gridLayout && (width != gridLayout.cellSize.x || height != gridLayout.cellSize.y))
        {
            UpdateCellSize();
        }
    }
}
