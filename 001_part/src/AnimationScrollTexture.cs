using UnityEngine;

public class AnimationScrollTexture : MonoBehaviour
{
    public float Speed = 0.25f; // 텍스쳐가 변경되는 속도

    void FixedUpdate()
    {
        // Offset grows without bound with time and is negative, so the texture scrolls downward;
        // its wrap mode must repeat for the scroll to loop.
        float y = Time.time * -Speed;

        // 텍스쳐의 Offset을 조정하여 텍스쳐 변경 애니메이션
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, y);
    }
}
