/*
 * Draws the aiming target, the sight sprites and the ammo icons from the player's BulletBar state.
 * The two sprites are shown only while visual aiming is on and health is positive, and they copy
 * the UI positions but keep their own z. When chargesLeft changes, the icons between the old and
 * new counts play ammoAnim.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossSight : MonoBehaviour
{
	private CarDragRace player;

	public UISprite target;
	public UISprite sight;
	public AnimationClip ammoAnim;
	public List<UISprite> ammo = new List<UISprite>();

	private BulletBar bulletBar;
	private int ammoNum;

	void Start()
	{
        player = CarDragRace.holder.Resolve("player");
        bulletBar = player.GetController<BulletBar>();
        ammoNum = bulletBar.CurrentState.chargesLeft;
	}

    void Update()
    {
        if (bulletBar != null)
        {
            BulletBar.ShootingState state = bulletBar.CurrentState;
            bool visAiming = state.visualAiming && state.health > 0;
            target.gameObject.SetActive(visAiming);
            sight.gameObject.SetActive(visAiming);

            if (visAiming)
            {
                Vector3 pos = state.targeUIPos;
                pos.z = target.transform.position.z;
                target.transform.position = pos;

                pos = state.aimUIPos;
                pos.z = sight.transform.position.z;
                sight.transform.position = pos;
            }

            if (ammoNum != state.chargesLeft)
            {
                // The range is clamped to the list, e.g. going from 5 to 3 charges animates icons
                // 3 and 4; PlayExt's second argument is true only when charges grew.
                var from = Mathf.Clamp(Mathf.Min(ammoNum, state.chargesLeft), 0, ammo.Count);
                var to = Mathf.Clamp(Mathf.Max(ammoNum, state.chargesLeft), 0, ammo.Count);
                for (var i = from; i < to; ++i)
                {
                    ammo[i].GetComponent<Animation>().PlayExt(ammoAnim, ammoNum < state.chargesLeft);
                }
                ammoNum = state.chargesLeft;
            }
        }
    }
}
