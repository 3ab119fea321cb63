/*
 * After the attached camera renders, blurs its target texture vertically into a private render
 * texture and publishes the result as the global shader texture global_PlanarReflectionTex. The
 * texture and material are created on enable, sized from QualityManager's reflection resolution,
 * and destroyed on disable. The camera must render into a target texture, since that texture is
 * the blur source.
 */
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class PlanarReflectionVerticalBlur : MonoBehaviour
{
  private RenderTexture m_ReflectionTexture;
  private Material vblurMaterial;
  private Camera _camera;

  private void OnEnable()
  {
    // A texture destroyed in OnDisable compares equal to null, so it is rebuilt on the next
    // enable.
    if (this.m_ReflectionTexture == null)
    {
      // Uses a 16-bit depth buffer and the RGB565 colour format at the configured reflection size.
      this.m_ReflectionTexture = new RenderTexture(QualityManager.reflectionWidth, QualityManager.reflectionHeight, 16, RenderTextureFormat.RGB565);
      this.m_ReflectionTexture.name = "BlurredReflectionTexture";
      this.m_ReflectionTexture.isPowerOfTwo = false;
      this.m_ReflectionTexture.filterMode = FilterMode.Bilinear;
      this.m_ReflectionTexture.wrapMode = TextureWrapMode.Clamp;
      this.m_ReflectionTexture.hideFlags = HideFlags.DontSave;
    }
    if (this.vblurMaterial == null)
    {
      this.vblurMaterial = new Material(Shader.Find("Postprocess/BlurVert"));
      this.vblurMaterial.SetVector("vtxTransform", new Vector4(2f, 2f, -1f, -1f));
      // One texel in UV units, e.g. a 512-wide reflection gives a step of 1/512.
      this.vblurMaterial.SetVector("_TexelSize", new Vector4(1f / QualityManager.reflectionWidth, 1f / QualityManager.reflectionHeight));
      this.vblurMaterial.SetVector("uvTransform", new Vector4(1f, 1f, 0.0f, 0.0f));
    }
    this._camera = this.GetComponent<Camera>();
  }

  private void OnDisable()
  {
    if (this.m_ReflectionTexture != null)
      Object.DestroyImmediate(this.m_ReflectionTexture);
    Object.DestroyImmediate(this.vblurMaterial);
  }

  public void OnPostRender()
  {
    PostProcessor.instance.Blit(this._camera.targetTexture, this.m_ReflectionTexture, this.vblurMaterial, 0);
    // Shaders read the blurred result through this global name, so it must match what they sample.
    Shader.SetGlobalTexture("global_PlanarReflectionTex", (Texture) this.m_ReflectionTexture);
  }
}
