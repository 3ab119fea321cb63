/*
 * Fills the header and body labels from JcConnectionHelper.InGamePopup when the screen starts.
 */
using UnityEngine;

public class GSMessageOnLogin : IScreen {
    [SerializeField] private UILabel _headerLabel;
    [SerializeField] private UILabel _bodyLabel;

    public void Start() {
        _headerLabel.text = JcConnectionHelper.InGamePopup.Header;
        _bodyLabel.text = JcConnectionHelper.InGamePopup.Body;
    }
}
