using UnityEngine;

public sealed class ElementHider : MonoBehaviour {

  public bool hideOniOS;
  public bool hideOntvOS;
  public bool hideOnAndroid;

  // Use this for initialization
  void Start () {
    if (hideOniOS) {
    }

    if (hideOntvOS) {
    }

    if (hideOnAndroid && Application.platform == RuntimePlatform.Android) {
      gameObject.SetActive (false);
    }
  }
	
	// Update is called once per frame
	void Update () {
	
	}
}
