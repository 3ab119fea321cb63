/*
 * Draws small textured squares at requested screen points as part of a camera's rendering, one
 * quad per request. Init builds a point-filtered pattern texture, a material and a mesh of
 * visIdMaxCount collapsed quads. RequestVisibilityCheck fills the next quad around a point.
 * RenderVisibilityMeshes uploads the vertices and queues the draw for the given camera, then
 * collapses the used quads so the next frame starts empty.
 */
using UnityEngine;

public class MarkerPass
{
  public MarkerPass()
  {
  }

  public void Init( int visIdMaxCount, int width, int height )
  {
    _texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
    _texture.filterMode = FilterMode.Point;
    Color[] pixels = new Color[width * height];
    for( int y = 0 ; y < height ; ++y )
    {
      for( int x = 0 ; x < width ; ++x )
      {
        // Texels are grouped into 2 by 2 blocks; block rows 0 and 3 (texel rows 0-1 and 6-7) stay
        // fully transparent.
        int markerXId = x / 2;
        int markerYId = y / 2;

        if( markerYId == 0 || markerYId == 3 )
          pixels[y * width + x] = new Color32(0x00, 0x00, 0x00, 0x00);
        else
        {
          // Red alternates per texel, while green and blue alternate per block: texel (3,2) lies
          // in block (1,1), giving red 0, green 0xff and blue 0.
          byte r = (byte)((x + y) % 2 == 0 ? 0xff : 0x00);
          byte g = (byte)((markerXId + markerYId) % 2 == 0 ? 0xff : 0x00);
          byte b = (byte)((markerXId + markerYId) % 2 == 1 ? 0xff : 0x00);
          pixels[y * width + x] = new Color32(r, g, b, 0xff);
        }
      }
    }
    _texture.SetPixels(pixels);
    // Builds no mipmaps, and the second argument drops the CPU-side pixel copy after upload.
    _texture.Apply(false, true);

    _material = new Material(Shader.Find("Postprocess/VisibilityMarker"));
    UpdatePersistentMaterialData();

    _mesh = new DynamicMesh( "MarkerPass" );

    _vertices = new Vector3[visIdMaxCount * 4];
    Vector2[] texcoord = new Vector2[visIdMaxCount * 4];
    int[] indicies = new int[visIdMaxCount * 6];

    for( int i = 0 ; i < visIdMaxCount ; ++i )
    {
      for( int j = 0 ; j < 4 ; ++j )
        _vertices[i * 4 + j] = _stubVertex;
      texcoord[i * 4 + 0] = Vector2.zero;
      texcoord[i * 4 + 1] = Vector2.right;
      texcoord[i * 4 + 2] = Vector2.right + Vector2.up;
      texcoord[i * 4 + 3] = Vector2.up;

      indicies[i * 6 + 0] = i * 4;
      indicies[i * 6 + 1] = i * 4 + 1;
      indicies[i * 6 + 2] = i * 4 + 2;
      indicies[i * 6 + 3] = i * 4 + 0;
      indicies[i * 6 + 4] = i * 4 + 2;
      indicies[i * 6 + 5] = i * 4 + 3;
    }

    _mesh.SetPersistentVertices(_vertices);
    _mesh.SetPersistentUv0(texcoord, false);
    _mesh.SetPersistentTriangles(indicies);
  }

  public void Destroy()
  {
    _mesh.DestroyImmediate();
    _mesh = null;
    GameObject.DestroyImmediate(_material);
    GameObject.DestroyImmediate(_texture);
  }

  void UpdatePersistentMaterialData()
  {
    // Metal and the other graphics APIs get different scale and offset pairs for z.
    if (GpuInfo.isMetalApi)
      _material.SetVector("zTransform", new Vector4(-0.5f, 0.5f));
    else
      _material.SetVector("zTransform", new Vector4(1.0f, 0.0f));

    _material.mainTexture = _texture;
  }

  public void RequestVisibilityCheck( ref Vector3 screenPoint )
  {
    // Fills quad number _visibilityCheckCount as an 8 by 8 square centred on screenPoint, keeping
    // its z; more than visIdMaxCount calls between two renders run past the vertex array.
    _vertices[_visibilityCheckCount * 4 + 0].x = screenPoint.x - 4;
    _vertices[_visibilityCheckCount * 4 + 0].y = screenPoint.y - 4;
    _vertices[_visibilityCheckCount * 4 + 0].z = screenPoint.z;
    _vertices[_visibilityCheckCount * 4 + 1].x = screenPoint.x + 4;
    _vertices[_visibilityCheckCount * 4 + 1].y = screenPoint.y - 4;
    _vertices[_visibilityCheckCount * 4 + 1].z = screenPoint.z;
    _vertices[_visibilityCheckCount * 4 + 2].x = screenPoint.x + 4;
    _vertices[_visibilityCheckCount * 4 + 2].y = screenPoint.y + 4;
    _vertices[_visibilityCheckCount * 4 + 2].z = screenPoint.z;
    _vertices[_visibilityCheckCount * 4 + 3].x = screenPoint.x - 4;
    _vertices[_visibilityCheckCount * 4 + 3].y = screenPoint.y + 4;
    _vertices[_visibilityCheckCount * 4 + 3].z = screenPoint.z;

    _visibilityCheckCount++;
  }

  public void RenderVisibilityMeshes( Texture sceneTexture, Camera sceneCamera )
  {
    // vtxTransform maps scene-texture pixels to clip space and is recomputed only when the texture
    // changes, except outside play mode, where every call refreshes it.
    if (_prevSceneTexture != sceneTexture || !Application.isPlaying)
    {
      _material.SetVector("vtxTransform", PixelToPixel.PixelToClipSpace(sceneTexture.width, sceneTexture.height));
      _prevSceneTexture = sceneTexture;
    }

    if (!Application.isPlaying)
      UpdatePersistentMaterialData();

    float amp = PostProcessor.instance.CommonData.visibilityMarkerAmp;
    this._material.SetColor(Snid.inst.MarkerAmp, new Color(amp, amp, amp, 1));

    _mesh.SetDynamicVertices(_vertices);

    // Graphics.DrawMesh only queues the mesh for sceneCamera's rendering, unlike the immediate
    // DrawMeshNow used by the other passes.
    Graphics.DrawMesh( _mesh.current, Matrix4x4.identity, _material, 0, sceneCamera );
    _mesh.Swap();

    // Only quads filled since the last render need collapsing back to the stub vertex.
    for( int i = 0 ; i < _visibilityCheckCount ; ++i )
    {
      _vertices[i * 4 + 0] = _stubVertex;
      _vertices[i * 4 + 1] = _stubVertex;
      _vertices[i * 4 + 2] = _stubVertex;
      _vertices[i * 4 + 3] = _stubVertex;
    }
    _visibilityCheckCount = 0;
  }

  Texture2D _texture;

  Material _material;

  DynamicMesh _mesh;

  Vector3[] _vertices;

  Vector3 _stubVertex = Vector3.zero;

  int _visibilityCheckCount;

  Texture _prevSceneTexture;
}
