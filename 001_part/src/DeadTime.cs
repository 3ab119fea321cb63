using UnityEngine;

public class DeadTime : MonoBehaviour
{
    // 이펙트가 사라지는 시간 동적 조정변수
    public float deadTime; 

    /// <summary>
    /// Timer starts when the object wakes, so deadTime must be set on the prefab before it is
    /// instantiated.
    /// </summary>
    void Awake()
    {
        // 지정한 시간이 지나면 자기 자신을 제거
        Object.Destroy(gameObject, deadTime);
    }
}
