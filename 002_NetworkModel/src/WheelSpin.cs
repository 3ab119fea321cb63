/*
 * Sets per-frame wheel shader parameters for motion blur and anisotropic highlights from the
 * wheel's angular speed and the camera angle. All child mesh renderers get them through one shared
 * property block. Nothing is set when the object has no wheel accessor.
 */
using UnityEngine;
using CarX;

public class WheelSpin : MonoBehaviour
{
    private IWheel wheel;
    private MaterialPropertyBlock propertyBlock;
    private MeshRenderer[] renderers;
    
    /// <summary>
    /// Reference frame time; angular speed times this gives the degrees turned per 33 ms frame.
    /// </summary>
    const float DesiredFrameTime = 0.033f;
    
    void Awake ()
    {
        var wheelAccessor = GetComponent<CARXWheelAccessor>();
        
        if (wheelAccessor != null)
        {
            wheel = wheelAccessor.wheel;
        }
        
        propertyBlock = new MaterialPropertyBlock();
        renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
    }
    
    void Update ()
    {
        propertyBlock.Clear();

        if(wheel != null)
        {
            // For example, w = 10 rad/s gives 10 * 0.033 * 57.3 ≈ 18.9 degrees, which falls in the
            // first band with a factor of about 0.95.
            float wheelDegreeSpeed = Mathf.Abs(wheel.w) * DesiredFrameTime * Mathf.Rad2Deg;

            float unsplittedFactor = 1.0f;

            // Four bands split at 20, 60 and 100 degrees, each with its own offset vector. The
            // factor ramps from 0 to 1 within a band and is 1 from 100 degrees up; its complement
            // feeds the first factor vector.
            if(wheelDegreeSpeed < 20.0f)
            {
                unsplittedFactor = wheelDegreeSpeed / 20.0f;
                propertyBlock.SetVector("_WheelsOffset", new Vector4(0.0f, 0.0f, 0.5f, 0.0f));
            }
            else if(wheelDegreeSpeed < 60.0f)
            {
                unsplittedFactor = (wheelDegreeSpeed - 20.0f) / 40.0f;
                propertyBlock.SetVector("_WheelsOffset", new Vector4(0.5f, 0.0f, 0.0f, -0.5f));
            }
            else if(wheelDegreeSpeed < 100.0f)
            {
                unsplittedFactor = (wheelDegreeSpeed - 60.0f) / 40.0f;
                propertyBlock.SetVector("_WheelsOffset", new Vector4(0.0f, -0.5f, 0.5f, -0.5f));
            }
            else
            {
                propertyBlock.SetVector("_WheelsOffset", new Vector4(0.5f, -0.5f, 0.5f, -0.5f));
                unsplittedFactor = 1.0f;
            }

            float blurredFactor = 1.0f - unsplittedFactor;
            float unblurredFactor = unsplittedFactor;

            propertyBlock.SetVector("_WheelsFactor1", new Vector4(blurredFactor, blurredFactor, blurredFactor, blurredFactor));
            propertyBlock.SetVector("_WheelsFactor2", new Vector4(unblurredFactor, unblurredFactor, unblurredFactor, unblurredFactor));

            // Anisotropy
            float cameraForwardDotProduct = Vector3.Dot(Camera.main.transform.right, transform.right);
            // The dot product itself, in [-1, 1], is used as the angle in radians.
            float wheelMainVectorAngle = cameraForwardDotProduct;
            float rotationPart1 = Mathf.Cos(wheelMainVectorAngle);
            float rotationPart2 = Mathf.Sin(wheelMainVectorAngle);

            // Strength grows with spin up to 60 degrees and halves when the axes are aligned, so
            // 30 degrees at dot 0 gives 0.5.
            float alpha = Mathf.Clamp01(wheelDegreeSpeed / 60.0f) * (1.0f - 0.5f * Mathf.Abs(cameraForwardDotProduct));

            propertyBlock.SetFloat("_AnisotropyAlpha", alpha);
            // The two rows form a 2x3 matrix that rotates UV coordinates by that angle about (0.5,
            // 0.5).
            propertyBlock.SetVector("_AnisotropyRotate1",
                new Vector4(rotationPart1, -rotationPart2, 0.5f - 0.5f * rotationPart1 + 0.5f * rotationPart2, 0.0f));
            propertyBlock.SetVector("_AnisotropyRotate2",
                new Vector4(rotationPart2, rotationPart1, 0.5f - 0.5f * rotationPart2 - 0.5f * rotationPart1, 0.0f));

            foreach(var r in renderers)
            {
                r.SetPropertyBlock(propertyBlock);
            }
        }
    }
}
