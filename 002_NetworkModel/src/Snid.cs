/*
 * Keeps integer ids for shader property names, so render code can set textures and uniforms by id
 * instead of by string. The single instance is created lazily on the first read of inst. Its
 * readonly field initializers call Shader.PropertyToID once each at that moment, and every later
 * access returns the same object and ids.
 */
using UnityEngine;

/// <summary>
/// Shader property ids of the post-processing and fog shaders, looked up once (Shader.PropertyToID)
/// and shared through inst.
/// </summary>
public class Snid
{
    private static Snid _inst;

    /// <summary>
    /// The null-coalescing assignment creates the instance only while _inst is still null; nothing
    /// here ever resets it.
    /// </summary>
    public static Snid inst
    {
        get { return _inst ?? (_inst = new Snid()); }
    }

    /// <summary>
    /// Each string must match the property name exactly as the shader declares it. A mismatched
    /// name still yields an id, but values set through that id reach no shader property.
    /// </summary>
    public readonly int MainTex = Shader.PropertyToID("_MainTex");
    public readonly int ColorTex = Shader.PropertyToID("_ColorTex");
    public readonly int FilterTex = Shader.PropertyToID("_FilterTex");
    public readonly int LensTex = Shader.PropertyToID("_LensTex");
    public readonly int PrevBrightPass = Shader.PropertyToID("_PrevBrightPass");
    public readonly int Mask = Shader.PropertyToID("_Mask");
    public readonly int ShadowOffset = Shader.PropertyToID("ShadowOffset");

    /// <summary>
    /// Names without a leading underscore are kept as written, since "_X" and "X" are looked up as
    /// different property names.
    /// </summary>
    public readonly int AdditiveLayerColor = Shader.PropertyToID("AdditiveLayerColor");
    public readonly int BloomIntensity = Shader.PropertyToID("BloomIntensity");
    public readonly int ClipSpaceToTexcoord = Shader.PropertyToID("ClipSpaceToTexcoord");
    public readonly int ColorizeConst = Shader.PropertyToID("ColorizeConst");
    public readonly int DistortionWaveParams = Shader.PropertyToID("DistortionWaveParams");
    public readonly int GammaCompressionFactor = Shader.PropertyToID("GammaCompressionFactor");
    public readonly int GammaCompressionPower = Shader.PropertyToID("GammaCompressionPower");
    public readonly int LuminanceConst = Shader.PropertyToID("LuminanceConst");
    public readonly int MarkerAmp = Shader.PropertyToID("MarkerAmp");
    public readonly int MotionBlurAlpha = Shader.PropertyToID("MotionBlurAlpha");
    public readonly int RadialBlurCenter = Shader.PropertyToID("RadialBlurCenter");
    public readonly int RadialBlurDistance = Shader.PropertyToID("RadialBlurDistance");
    public readonly int RadialBlurMaskIntensityConst = Shader.PropertyToID("RadialBlurMaskIntensityConst");
    public readonly int Threshold = Shader.PropertyToID("Threshold");
    public readonly int VelocityGeometryScale = Shader.PropertyToID("VelocityGeometryScale");
    public readonly int VelocityScalePackConst = Shader.PropertyToID("VelocityScalePackConst");
    public readonly int VelocityUnpackConst = Shader.PropertyToID("VelocityUnpackConst");
    public readonly int ViewProjCurr = Shader.PropertyToID("ViewProjCurr");
    public readonly int ViewProjPrev = Shader.PropertyToID("ViewProjPrev");
    public readonly int VignetteColor = Shader.PropertyToID("VignetteColor");
    public readonly int VignetteIntensityConst = Shader.PropertyToID("VignetteIntensityConst");
    public readonly int VisibilityPassConst = Shader.PropertyToID("VisibilityPassConst");

    public readonly int global_FogColor = Shader.PropertyToID("global_FogColor");
    public readonly int global_FogParams = Shader.PropertyToID("global_FogParams");
}
