/*
 * Moves the scene's free-view camera controller through a list of serialized camera placements.
 * BeginMoving runs from both OnEnable and Start, so on first activation the whole sequence is
 * applied twice. PlaceCamera starts at the first point, and each placement calls OnPlaced to
 * advance the shared settingsIndex until the list is used up; then the stored completion callback
 * runs. The controller is looked up by tag when moving begins, and it is unfixed and dropped on
 * disable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CameraPlacer : MonoBehaviour
{
    [SerializeField]
    private List<CameraPlacerSettings> cameraPoints = null;
    [SerializeField]
    private bool placeCameraOnEnable = true;

    private GarageFreeViewCameraController cameraController = null;

    /// <summary>
    /// Index into cameraPoints of the placement being applied; PlaceCamera resets it and OnPlaced
    /// advances it.
    /// </summary>
    private int settingsIndex;
    private GarageCameraMover.OnMoverFinished onAllPointsFinished = null;

    public List<CameraPlacerSettings> CameraPoints
    {
        get
        {
            return this.cameraPoints;
        }
    }

    public void Start()
    {
        BeginMoving();
    }

    public void Awake()
    {
    }

    void InitCamera()
    {
        // The reference is cleared in OnDisable, so every re-enable looks the controller up by tag
        // again.
        if (this.cameraController == null)
        {
            this.cameraController = GameObject.FindGameObjectWithTag("CameraController").GetComponent<GarageFreeViewCameraController>();
        }
    }

    void OnEnable()
    {
        BeginMoving();
    }

    public void BeginMoving()
    {
        InitCamera();
        if (placeCameraOnEnable)
        {
            PlaceCamera(OnEnablePlacersFinished);
        }
    }

    void OnDisable()
    {
        // Releases the fixed position so the controller is not left locked after this placer goes
        // inactive.
        this.cameraController.Unfix();
        this.cameraController = null;
    }

    void OnEnablePlacersFinished()
    {
    }


    public void PlaceCamera(GarageCameraMover.OnMoverFinished onFinishedCallback)
    {
        // An empty list returns without calling onFinishedCallback.
        if (cameraPoints.Count == 0)
            return;
        this.onAllPointsFinished = onFinishedCallback;
        this.settingsIndex = 0;
        // PlaceCameraBySettings calls its callback straight away, so the chain OnPlaced →
        // PlaceCameraBySettings applies every point in order within this call; with three points,
        // FixOnPosition runs for indices 0, 1 and 2 and then onAllPointsFinished runs once.
        PlaceCameraBySettings(this.cameraPoints[settingsIndex], OnPlaced);
    }

    void OnPlaced()
    {
        ++settingsIndex;
        if (settingsIndex < cameraPoints.Count)
        {
            PlaceCameraBySettings(this.cameraPoints[settingsIndex], OnPlaced);
        }
        else if (this.onAllPointsFinished != null)
        {
            this.onAllPointsFinished();
        }
    }

    void PlaceCameraBySettings(CameraPlacerSettings settings, GarageCameraMover.OnMoverFinished onFinishedCallback)
    {
        this.cameraController.FixOnPosition(settings.Position, settings.Distance, settings.Polar, settings.Azimuth);
        if (onFinishedCallback != null)
        {
            onFinishedCallback();
        }
    }
}

[System.Serializable]
public class CameraPlacerSettings
{
    public Vector3 Position = Vector3.zero;
    public float Distance;
    public float Polar;
    public float Azimuth;
}
