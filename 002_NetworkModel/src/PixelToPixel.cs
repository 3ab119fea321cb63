/*
 * Helpers for 2D affine transforms packed in a Vector4 as (scale x, scale y, offset x, offset y)
 * and applied per axis as value * scale + offset.
 */
using UnityEngine;

public static class PixelToPixel
{
  public static Vector4 PixelToClipSpace( int width, int height )
  {
    Vector4 transform;
    // Maps pixel 0 to -1 and pixel width to +1; on Metal y is flipped, so pixel 0 maps to +1 and
    // pixel height to -1.
    if (GpuInfo.isMetalApi)
    {
      transform.x = 2.0f / width;
      transform.y = -2.0f / height;
      transform.z = -1.0f;
      transform.w =  1.0f;
    }
    else
    {
      transform.x = 2.0f / width;
      transform.y = 2.0f / height;
      transform.z = -1.0f;
      transform.w = -1.0f;
    }
    return transform;
  }

  public static Vector4 TexelToTexcoord( int width, int height )
  {
    Vector4 transform;
    transform.x = 1.0f / width;
    transform.y = 1.0f / height;
    transform.z = 0.0f;
    transform.w = 0.0f;
    return transform;
  }

  public static Vector4 CombineTransforms( Vector4 transform1, Vector4 transform2 )
  {
    Vector4 transform;
    // The result applies transform1 first, then transform2: x * t1.x * t2.x + t1.z * t2.x + t2.z.
    transform.x = transform1.x * transform2.x;
    transform.y = transform1.y * transform2.y;
    transform.z = transform1.z * transform2.x + transform2.z;
    transform.w = transform1.w * transform2.y + transform2.w;
    return transform;
  }

  public static Vector2 ApplyTransform( Vector4 transform, Vector2 val )
  {
    Vector2 ret;
    ret.x = val.x * transform.x + transform.z;
    ret.y = val.y * transform.y + transform.w;
    return ret;
  }

  public static Vector2 ApplyTransform( Vector4 transform, float x, float y )
  {
    Vector2 ret;
    ret.x = x * transform.x + transform.z;
    ret.y = y * transform.y + transform.w;
    return ret;
  }
}
