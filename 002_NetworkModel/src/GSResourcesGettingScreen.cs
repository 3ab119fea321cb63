/*
 * Shows an AddingResource's comment in the label when SetResourcesInfo is called.
 */
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class GSResourcesGettingScreen : IScreen
{
    [SerializeField] private UILabel _commentLabel;

    public void SetResourcesInfo(AddingResource resources)
    {
        _commentLabel.text = resources.Comment;
    }
}
