/*
 * Holds the base drag-camera clip and the final cut-scene clip for other components to read. It
 * registers itself for dependency lookup only when the level's start type is Launch.
 */
using dependency;
using UnityEngine;

public class DragCameraAnimationSelector : MonoBehaviour
{
    [SerializeField]
    private AnimationClip _dragCameraBaseClip;

    [SerializeField]
    private AnimationClip _cutSceneFinalClip;

    public AnimationClip dragCameraBaseClip
    {
        get
        {
            return _dragCameraBaseClip;
        }
    }

    public AnimationClip cutSceneFinalClip
    {
        get
        {
            return _cutSceneFinalClip;
        }
    }

    private void Awake()
    {
        // levelData is checked for null before its startType is read.
        if (Settings.Instance.levelData != null && Settings.Instance.levelData.startType == LevelData.StartType.Launch)
        {
            DependencyInjectionExt.RegisterDependency(this, string.Empty);
        }
    }
}
