/*
 * Renders one small triangle per visibility ID into a width-by-height block of a
 * parentWidth-by-parentHeight target, so each ID owns one pixel. IDs come from a static 512-slot
 * allocator shared by every instance. Each frame, RequestVisibilityCheck stores a screen point for
 * an ID in UV0. UpdateTexture then binds the scene and previous visibility textures, draws
 * immediately and resets all UV0 entries to the stub.
 */
using UnityEngine;

using System.Diagnostics;

using Debug = UnityEngine.Debug;

public class VisibilityPass
{
  public VisibilityPass()
  {
  }

  public Vector2[] texcoord => _visibilityIdTexcoord;

  public void Init( int width, int height, int parentWidth, int parentHeight )
  {
    _propertyID_prevVisibilityTex = Shader.PropertyToID("_PrevVisibilityTex");

    // IDs index block pixels as y * width + x, so a usable ID must be below width * height.
    _visibilityIdMaxCount = width * height;
    _visibilityIdTexcoord = new Vector2[_visibilityIdMaxCount];

    _mesh = new DynamicMesh("VisibilityPass");

    Vector3[] vertices = new Vector3[_visibilityIdMaxCount * 3];
    Vector2[] texcoord = new Vector2[_visibilityIdMaxCount * 3];
    int[] indicies = new int[_visibilityIdMaxCount * 3];

    _texcoord = new Vector2[_visibilityIdMaxCount * 3];
    for( int i = 0 ; i < _texcoord.Length ; ++i )
      _texcoord[i] = _texcoordStub;

    // This crop shifts y by parentHeight - height, putting the block against the high-y edge,
    // whereas ColorPass shifts x instead.
    Vector4 pixelCrop = new Vector4( 1, 1, 0, parentHeight - height );
    Vector4 pixelToClipSpace = PixelToPixel.CombineTransforms(pixelCrop, PixelToPixel.PixelToClipSpace( parentWidth, parentHeight ) );
    Vector4 texelToTexcoord = PixelToPixel.CombineTransforms( pixelCrop, PixelToPixel.TexelToTexcoord( parentWidth, parentHeight ) );

    float halfWidthRender   = 0.5f / parentWidth;
    float halfHeightRender  = 0.5f / parentHeight;

    for( int y = 0 ; y < height ; ++y )
    {
      for( int x = 0 ; x < width ; ++x )
      {
        int id = y * width + x;

        // Pixel-centre texcoord for this ID, exposed through texcoord and also written to all
        // three vertices' UV1.
        _visibilityIdTexcoord[id] = PixelToPixel.ApplyTransform(texelToTexcoord, x + 0.5f, y + 0.5f);

        Vector2 vertex = PixelToPixel.ApplyTransform( pixelToClipSpace, x + 0.5f, y + 0.5f );
        vertices[id * 3 + 0].x = vertex.x;
        vertices[id * 3 + 0].y = vertex.y + halfHeightRender;
        vertices[id * 3 + 0].z = 0;
        vertices[id * 3 + 1].x = vertex.x + halfWidthRender;
        vertices[id * 3 + 1].y = vertex.y - halfHeightRender;
        vertices[id * 3 + 1].z = 0;
        vertices[id * 3 + 2].x = vertex.x - halfWidthRender;
        vertices[id * 3 + 2].y = vertex.y - halfHeightRender;
        vertices[id * 3 + 2].z = 0;

        texcoord[id * 3 + 0] = _visibilityIdTexcoord[id];
        texcoord[id * 3 + 1] = _visibilityIdTexcoord[id];
        texcoord[id * 3 + 2] = _visibilityIdTexcoord[id];

        indicies[id * 3 + 0] = id * 3 + 0;
        indicies[id * 3 + 1] = id * 3 + 1;
        indicies[id * 3 + 2] = id * 3 + 2;
      }
    }

    _mesh.SetPersistentVertices(vertices);
    // UV0 starts as the stub for every vertex; UpdateTexture replaces it each frame with the
    // requested points.
    _mesh.SetPersistentUv0(_texcoord, false);
    _mesh.SetPersistentUv1(texcoord);
    _mesh.SetPersistentTriangles(indicies);

    _material = new Material( Shader.Find("Postprocess/VisibilityChecker") );
  }

  public void Destroy()
  {
    _mesh.DestroyImmediate();
    _mesh = null;
    GameObject.DestroyImmediate(_material);
  }

  /// <summary>
  /// Static, so IDs are unique across all instances; true at index i means ID i is taken.
  /// </summary>
  static bool[] _visibilityIdAllocationMap = new bool[512];

  public static int AllocateVisibilityID()
  {
    for( int i = 0 ; i < _visibilityIdAllocationMap.Length ; ++i )
    {
      if( _visibilityIdAllocationMap[i] == false )
      {
        _visibilityIdAllocationMap[i] = true;
        return i;
      }
    }
    // Reached only when all 512 slots are taken; the caller gets -1.
    Debug.LogError( "Lens flares visibilityID limit exceeded" );
    return -1;
  }

  public static void FreeVisibilityID( ref int visID )
  {
    // Out-of-range values, including -1, are ignored, and the variable is always reset to -1, so a
    // second free does nothing.
    if( visID >= 0 && visID < _visibilityIdAllocationMap.Length )
      _visibilityIdAllocationMap[visID] = false;

    visID = -1;
  }

  /// <summary>
  /// Lies outside the 0 to 1 texture range and marks IDs with no request this frame.
  /// </summary>
  Vector2 _texcoordStub = new Vector2(-2.0f, -2.0f);

  public void RequestVisibilityCheck( Vector2 screenPoint, int visID )
  {
    // visID must come from AllocateVisibilityID and be below width * height; -1 would index before
    // the array start.
    _texcoord[visID * 3 + 0] = screenPoint;
    _texcoord[visID * 3 + 1] = screenPoint;
    _texcoord[visID * 3 + 2] = screenPoint;
  }

  public void UpdateTexture( Texture sceneTexture, Texture previousVisTexture )
  {
    if (_prevSceneTexture != sceneTexture || !Application.isPlaying)
    {
      _material.SetVector("_TexelToTexcoord", PixelToPixel.TexelToTexcoord( sceneTexture.width, sceneTexture.height ));
      _material.mainTexture = sceneTexture;

      _prevSceneTexture = sceneTexture;
    }

    float marker_amp = PostProcessor.instance.CommonData.visibilityMarkerAmp;
    float marker_begin_threshold = PostProcessor.instance.CommonData.visibilityMarkerBeginThreshold;
    float marker_end_threshold = PostProcessor.instance.CommonData.visibilityMarkerEndThreshold;
    // Fraction of filterTime elapsed this frame, for blending with the previous visibility. It is
    // 1 in the editor, so there is no smoothing there. Real time is used, so it works when paused.
    float filterTime = Application.isPlaying ? Time.unscaledDeltaTime / PostProcessor.instance.CommonData.visibilityCheckerFilterTime : 1;
    // x * q + y equals (q / (4 * amp) - end) / (begin - end): 0 at q = 4 * amp * end and 1 at q =
    // 4 * amp * begin. With amp 0.5, begin 0.8 and end 0.2, x is about 0.833 and y about -0.333.
    // The begin and end thresholds must differ.
    _material.SetVector(Snid.inst.VisibilityPassConst, new Vector4(1.0f / (4.0f * marker_amp * (marker_begin_threshold - marker_end_threshold)),
        -marker_end_threshold / (marker_begin_threshold - marker_end_threshold),
        filterTime,
        marker_amp));
    _material.SetTexture( _propertyID_prevVisibilityTex, previousVisTexture );
    _material.SetPass( 0 );

    _mesh.SetDynamicUv0(_texcoord);
    // Draws at once into the active render target with the pass set above.
    Graphics.DrawMeshNow(_mesh.current, Matrix4x4.identity);
    _mesh.Swap();

    // Every entry is reset, so each ID's point must be requested again every frame to be checked.
    for( int i = 0 ; i < _texcoord.Length ; ++i )
      _texcoord[i] = _texcoordStub;
  }

  int _visibilityIdMaxCount;

  Material _material;

  DynamicMesh _mesh;

  Vector2[] _texcoord;

  Vector2[] _visibilityIdTexcoord;

  Texture _prevSceneTexture;

  int _propertyID_prevVisibilityTex;
}
