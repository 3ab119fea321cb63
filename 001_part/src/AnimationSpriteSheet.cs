using UnityEngine;

public class AnimationSpriteSheet : MonoBehaviour
{
    public int uvX = 4;         //텍스쳐 X축 갯수
    public int uvY = 2;         //텍스쳐 Y축 갯수
    public float fps = 24.0f;   //초당 재생할 텍스쳐 갯수

    void Update()
    {
        // Frame index from elapsed time, wrapped to the cell count; with 4x2 at 24 fps, time 1.0
        // gives 24 % 8 = frame 0.
        int index = (int)(Time.time * fps);
        index = index % (uvX * uvY);
        Vector2 size = new Vector2(1.0f / uvX, 1.0f / uvY);
        int uIndex = index % uvX;
        int vIndex = index / uvX;

        // Rows are counted from the top, since texture V runs upward: with 4x2, frame 5 is column
        // 1, row 1, offset (0.25, 0).
        Vector2 offset = new Vector2(uIndex * size.x, 1.0f - size.y - vIndex * size.y);

        // Material에 있는 _MainTex(메인 텍스쳐)에 접근하여
        // 텍스쳐 offset과 scale을 조정하여 애니메이션 시킴
        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        // Scale shrinks the sampled area to one cell; uvX or uvY of zero would divide by zero.
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
    }
}
