using UnityEngine;

public class KeyScanner : MonoBehaviour
{
    public GUIText labelText;

    // Use this for initialization
    void Start()
    {
        if (labelText == null)
        {
            labelText = gameObject.GetComponent<GUIText>();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }



    void OnGUI()
    {
        if (Event.current.isKey)
        {
            // OnGUI can run several times per frame; only key events change the label, so it keeps
            // the last key.
            labelText.text = Event.current.keyCode.ToString();
        }

    }
}
