/*
 * Draws one tiny triangle per pixel of a width-by-height block inside a
 * parentWidth-by-parentHeight target, colouring each pixel from its vertices' UV and colour
 * entries. Init must run before anything else: it builds the mesh, the per-pixel sample
 * coordinates and the full-size UV and colour arrays. SetVisibilityId and SetColors overwrite
 * three entries per item and reset what the previous call left behind. UpdateTexture binds the
 * given map as _MainTex and draws the mesh immediately.
 */
using UnityEngine;

public class ColorPass
{
  Color32 _stubColor = Color.black;

  Vector2 _stubTexcoord = Vector2.zero;

  public ColorPass()
  {
  }

  public bool isInited
  {
    get
    {
      // Destroy sets _mesh to null, so this reads false again after teardown.
      return _mesh != null && _mesh.current != null;
    }
  }

  public void Init( int width, int height, int parentWidth, int parentHeight )
  {
    _propertyID_MainTex = Shader.PropertyToID( "_MainTex" );

    _material = new Material( Shader.Find( "Postprocess/ColorUpdater" ) );

    // Crop transform, applied before the parent transforms, shifts x by parentWidth - width, so
    // the block sits against the high-x, low-y corner; with parentWidth 64 and width 16, block
    // column 0 lands on parent column 48.
    Vector4 pixelCrop     = new Vector4( 1.0f, 1.0f, parentWidth - width, 0 );
    _texelToTexcoord      = PixelToPixel.CombineTransforms( pixelCrop, PixelToPixel.TexelToTexcoord( parentWidth, parentHeight ) );
    _pixelToClipSpace     = PixelToPixel.CombineTransforms( pixelCrop, PixelToPixel.PixelToClipSpace( parentWidth, parentHeight ) );
    // Parent-texture coordinate of each block pixel's centre, indexed y * width + x and returned
    // by GetTexcoord.
    _colorSampleTexcoord  = new Vector2[width * height];
    for( int y = 0 ; y < height ; ++y )
      for( int x = 0 ; x < width ; ++x )
        _colorSampleTexcoord[y * width + x] = PixelToPixel.ApplyTransform( _texelToTexcoord, x + 0.5f, y + 0.5f );

    _mesh = new DynamicMesh( "ColorPass" );

    int count = width * height * 3;
    // Clip space spans 2 units across parentWidth pixels, so 0.5 / parentWidth is a quarter pixel;
    // each triangle covers its pixel's centre without leaving that pixel.
    float halfWidthRender = 0.5f / parentWidth;
    float halfHeightRender = 0.5f / parentHeight;

    int[] indicies = new int[count];
    Vector3[] vertices = new Vector3[count];
    _texcoord = new Vector2[count];
    _colors = new Color32[count];

    for( int y = 0 ; y < height ; ++y )
    {
      for( int x = 0 ; x < width ; ++x )
      {
        int id = y * width + x;

        indicies[id * 3 + 0] = id * 3 + 0;
        indicies[id * 3 + 1] = id * 3 + 1;
        indicies[id * 3 + 2] = id * 3 + 2;

        Vector2 vertex = PixelToPixel.ApplyTransform( _pixelToClipSpace, x + 0.5f, y + 0.5f );
        vertices[id * 3 + 0].x = vertex.x;
        vertices[id * 3 + 0].y = vertex.y + halfHeightRender;
        vertices[id * 3 + 0].z = 0;
        vertices[id * 3 + 1].x = vertex.x + halfWidthRender;
        vertices[id * 3 + 1].y = vertex.y - halfHeightRender;
        vertices[id * 3 + 1].z = 0;
        vertices[id * 3 + 2].x = vertex.x - halfWidthRender;
        vertices[id * 3 + 2].y = vertex.y - halfHeightRender;
        vertices[id * 3 + 2].z = 0;

        _texcoord[id * 3 + 0] = _stubTexcoord;
        _texcoord[id * 3 + 1] = _stubTexcoord;
        _texcoord[id * 3 + 2] = _stubTexcoord;

        _colors[id * 3 + 0] = _stubColor;
        _colors[id * 3 + 1] = _stubColor;
        _colors[id * 3 + 2] = _stubColor;
      }
    }

    _mesh.SetPersistentVertices(vertices);
    _mesh.SetPersistentUv0(_texcoord, false);
    _mesh.SetPersistentColors(_colors);
    _mesh.SetPersistentTriangles(indicies);

    _texcoordSize = 0;
    _colorsSize = 0;
  }

  public void Destroy()
  {
    _mesh.DestroyImmediate();
    _mesh = null;
    GameObject.DestroyImmediate(_material);
  }

  public Vector2 GetTexcoord(int index)
  {
    return _colorSampleTexcoord[index];
  }

  public void SetVisibilityId( int[] visId, Vector2[] lut )
  {
    // visId.Length must not exceed width * height; each id is looked up in lut, and the result
    // goes to all three vertices of triangle i.
    for( int i = 0 ; i < visId.Length ; ++i )
    {
      Vector2 uv = lut[visId[i]];
      _texcoord[i * 3 + 0] = uv;
      _texcoord[i * 3 + 1] = uv;
      _texcoord[i * 3 + 2] = uv;
    }

    // Only entries written by the previous call need resetting: going from 5 ids (15 entries) to 3
    // resets entries 9 to 14.
    for( int i = visId.Length * 3 ; i < _texcoordSize ; ++i )
      _texcoord[i] = _stubTexcoord;

    _texcoordSize = visId.Length * 3;

    _mesh.SetPersistentUv0(_texcoord, true);
  }

  public void SetColors( Color32[] vertexColor )
  {
    for( int i = 0 ; i < vertexColor.Length ; ++i )
    {
      _colors[i * 3 + 0] = vertexColor[i];
      _colors[i * 3 + 1] = vertexColor[i];
      _colors[i * 3 + 2] = vertexColor[i];
    }

    for( int i = vertexColor.Length * 3 ; i < _colorsSize ; ++i )
      _colors[i] = _stubColor;

    _colorsSize = vertexColor.Length * 3;

    _mesh.SetDynamicColors(_colors);
  }

  public void UpdateTexture( Texture visibilityMap )
  {
    _material.SetTexture( _propertyID_MainTex, visibilityMap );
    _material.SetPass( 0 );
    // DrawMeshNow renders at once into the active render target with the pass just set; Swap
    // follows each draw.
    Graphics.DrawMeshNow(_mesh.current, Matrix4x4.identity);
    _mesh.Swap();
  }

  DynamicMesh _mesh = null;

  Material _material = null;

  Vector4 _texelToTexcoord;

  Vector4 _pixelToClipSpace;

  Vector2[] _colorSampleTexcoord;

  Vector2[] _texcoord;

  int _texcoordSize;

  Color32[] _colors;

  int _colorsSize;

  int _propertyID_MainTex;
}
