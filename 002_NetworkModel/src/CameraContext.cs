using UnityEngine;

/// <summary>
/// PostProcessor's state for one screen camera (one per split-screen half): the camera pair, the
/// render targets, motion history and the effect parameters currently in force.
/// </summary>
public class CameraContext
{
    public Camera camera;
    /// <summary>Off-screen copy of camera that renders into sceneTexture.</summary>
    public Camera sceneCamera;
    public int sceneCameraInstanceId;
    /// <summary>Frame the scene camera was last synced with camera.</summary>
    public int cameraFrameId = -1;
    public int cullingMask = ~0;

    public Vector3 cameraPrevPosition;
    public Vector3 cameraPrevVelocity;
    public Matrix4x4 cameraPrevViewProj = Matrix4x4.identity;

    public RenderTexture sceneTexture;
    public RenderTexture preComposedTexture;
    /// <summary>Bright-pass ping-pong pair; bloomTexture1_index is the one written this frame.</summary>
    public RenderTexture[] bloomTexture1 = new RenderTexture[2];
    public int bloomTexture1_index;
    public RenderTexture bloomTexture2;
    public Material finalComposeMaterial;
    public DistortionWaveEffect distortionWaveEffect;
    public Mesh flareMesh;
    public GpuVisibilityChecker gpuVisibilityChecker;

    public float hdrGamma;
    public float hdrMaxIntensity;
    public float bloomThreshold;
    public float bloomIntensity;
    public float speedOffset;
    public Color colorize;
    public float vignetteBeginRadius;
    public float vignetteExpandRadius;
    public Color vignetteColor;
    public float beginRadiusFactor;
    public float expandRadiusFactor;
    public float distanceFactor;
    public Color additiveLayerColor;
    public float fadeBlackFactor;
}
