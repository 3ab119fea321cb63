/*
 * Social-link button that shows the premium reward still to be earned, or plain text once the
 * reward was given. On click it opens the link and runs its extra delegates.
 */
using UnityEngine;
using System.Collections.Generic;

public class OpenSocialUrlButton : MonoBehaviour
{
    public FollowSocialReward urlAndReward;
    public UILabel onlyText;
    public UILabel goldReward;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnEnable()
    {
        if(urlAndReward.GetSocialData().GaveReward)
        {
            if (goldReward) goldReward.gameObject.SetActive(false);
            if (onlyText) onlyText.gameObject.SetActive(true);
        }
        else
        {
            // Sums only the premium rewards. The label truncates the sum to int and shows
            // positives with a plus sign, so 25.7 becomes "+25" and zero shows as "0".
            float premium = 0f;
            foreach (var reward in urlAndReward.rewards)
            {
                if (reward.type == Reward.Type.Premium) premium += reward.premium;
            }

            if (goldReward)
            {
                goldReward.text = ((int)premium).ToString("+#;-#;0");
                goldReward.gameObject.SetActive(true);
            }
            if (onlyText)
            {
                onlyText.gameObject.SetActive(false);
            }
        }
    }

    void OnClick()
    {
        // Switches to plain text only when OpenUrl reports success; the onClick delegates run
        // either way.
        if (urlAndReward.OpenUrl())
        {
            if (goldReward) goldReward.gameObject.SetActive(false);
            if (onlyText) onlyText.gameObject.SetActive(true);
        }
        EventDelegate.Execute(onClick);
    } 
}
