/*
 * UI tip that follows a world point. Awake registers it for dependency lookup and hides it. Init
 * supplies the point and finds the UI camera, then shows the tip, and from then on LateUpdate
 * places it every frame.
 */
using UnityEngine;
using dependency;

public class RadioCarTip : MonoBehaviour {
    private Transform poi;
    private Camera uiCamera;
    private float z;
    public Vector3 offset = new Vector3(0f, 2f, 0f);

	void Awake() {
		DependencyInjectionExt.RegisterDependency(this, string.Empty);
		this.gameObject.SetActive(false);
    }

    void OnDestroy() {
        DependencyInjectionExt.UnregisterDependency(this, string.Empty);
    }

    public void Init(Transform poi) {
        this.poi = poi;
        int uiLayer = LayerMask.NameToLayer("NGUI");
        var cams = Camera.allCameras;
        foreach (var cam in cams) {
            if (cam.gameObject.layer == uiLayer) {
                uiCamera = cam;
                break;
            }
        }
        z = transform.position.z;
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs only while active, that is after Init has set poi. The position goes through screen
    /// space into UI space and keeps the z captured in Init.
    /// </summary>
    void LateUpdate () {
        Vector3 pos = Camera.main.WorldToScreenPoint(poi.position + offset);
        var v = uiCamera.ScreenToWorldPoint(pos);
        v.z = z;

        transform.position = v;
    }
}
