/*
 * Shows shot feedback from the player's BulletBar in two labels: the previous message in the first
 * and the newest in the second. Start installs OnShootUIEvent as the bar's delegateUI, and each
 * ShowMessage restarts the clip and a five-second timer. When the timer expires, Update clears the
 * previous message and shows the next queued entry or an empty message.
 */
using UnityEngine;

using System.Collections.Generic;

public class BossMessages : MonoBehaviour
{
	private CarDragRace player;

	public UILabel first;
	public UILabel second;
	public AnimationClip anim;
	private float elapsed = 0.0f;
	private BulletBar bulletBar;
	private float timeout = 5.0f;
	private string lastMessage = string.Empty;

	private List<string> messages = new List<string>();
	
	void Start()
	{
        player = CarDragRace.holder.Resolve("player");
        bulletBar = player.GetController<BulletBar>();
        bulletBar.delegateUI = OnShootUIEvent;
        ShowMessage(string.Empty);
	}

	public void OnShootUIEvent(BulletBar.ShootType shoot)
	{
		switch(shoot)
		{
			case BulletBar.ShootType.Miss:
				ShowMessage("Miss");
				break;
			case BulletBar.ShootType.Good:
				ShowMessage("Good shot");
				break;
			case BulletBar.ShootType.Perfect:
				ShowMessage("Perfect shot");
				break;
			case BulletBar.ShootType.EagleEye:
				ShowMessage("Eagle Eye!!!");
				break;
		}
		
	}

	public void ShowMessage(string message)
	{
		elapsed = 0.0f;

		// The first label shows the message that was current before this call and is hidden when
		// that message was empty.
		first.gameObject.SetActive(lastMessage != string.Empty);
		first.text = lastMessage;

		second.gameObject.SetActive(message != string.Empty);
		second.text = message;

		GetComponent<Animation>().Play(anim.name, PlayMode.StopAll);

		lastMessage = message;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed >= timeout)
		{
			lastMessage = string.Empty;
			if (messages.Count > 0)
			{
				ShowMessage(messages[0]);
				messages.RemoveAt(0);
				elapsed = 0.0f;
			}
			else
			{
				ShowMessage(string.Empty);
			}
		}
	}

}
