/*
 * Places a boss health bar over the opponent car and animates its health blocks as the player's
 * BulletBar reports health changes. Start resolves the boss and player through CarDragRace.holder,
 * registers itself as a dependency and reads the first health value. Each LateUpdate projects the
 * boss position to screen space, shifts it down and converts it into the NGUI camera's world
 * space, or parks the widget far off-screen when it is hidden. When health differs from the
 * previous frame, UpdateHealthBlocks plays drop or recolor clips taken from colorStates by health
 * threshold.
 */
using System.Collections.Generic;
using UnityEngine;

using dependency;

public class BossHealth : MonoBehaviour
{
	[System.Serializable]
	public class ColorState
	{
		public AnimationClip dropBlockAnim;
		public AnimationClip recolorBlockAnim;
		public int val;
	}

	private CarDragRace boss;
	private CarDragRace player;

	public UIWidget bossHealth;
	public UIWidget bossHealthVisual;
	public Camera nguiCamera;
	public List<UIWidget> healthBlocks = new List<UIWidget>();
    public List<ColorState> colorStates = new List<ColorState>();
    public float widgetOffsetFactor = 1.2f;
    public float widget3dOffsetFactor;
    public int health;

    private int lastHealth;
    private BulletBar bulletBar;

    private Vector3 far = new Vector3(-10000.0f, -10000.0f, 0.0f);

	void ResolveDependencies()
    {
		boss = CarDragRace.holder.Resolve("opponent1");
        player = CarDragRace.holder.Resolve("player");
    }

    /// <summary>
    /// The maximum is the number of color states, not the number of health blocks.
    /// </summary>
    private int maxHealth { get { return colorStates.Count; } }

	/// <summary>
	/// True while any block's Animation is playing; after health reaches zero this keeps the bar
	/// visible until the drop clips end.
	/// </summary>
	private bool isPlayingAnim
	{
		get
		{
			foreach (var block in healthBlocks)
			{
				if(null != block.GetComponent<Animation>() && block.GetComponent<Animation>().isPlaying)
					return true;
			}
			return false;
		}
	}
	void Start()
	{
        ResolveDependencies();
        this.RegisterDependency<BossHealth>();
        // Starting from maxHealth means the first LateUpdate with a lower health animates the
        // difference.
        lastHealth = maxHealth;
        bulletBar = player.GetController<BulletBar>();
        health = bulletBar.CurrentState.health;
	}

	void OnDestroy()
	{
        this.UnregisterDependency<BossHealth>();
	}

	void LateUpdate()
	{
        BulletBar.ShootingState state = bulletBar.CurrentState;

		// Shown while health is positive and the HUD is enabled, or after death only while a block
		// animation still plays.
		bool show = (state.health > 0 && state.hudEnabled) || (state.health <= 0 && isPlayingAnim);
		
		if( Camera.main != null && bossHealth != null && boss != null)
        {
			if(show)
			{
				var pos = Camera.main.WorldToScreenPoint(boss.transform.position + widget3dOffsetFactor * Vector3.up);
				// Shifts down in screen pixels by the taller of the two widgets times
				// widgetOffsetFactor, e.g. 1.2 × 50 = 60 pixels.
				pos.y -= widgetOffsetFactor * Mathf.Max(bossHealthVisual.height, bossHealth.height);
				var pos3d = nguiCamera.ScreenToWorldPoint(pos);
				bossHealth.transform.position = pos3d;
			}
			else
			{
				// Hiding is done by moving the widget off-screen.
				bossHealth.transform.position = far;
			}
        }

        if (bulletBar)
        {
            health = state.health;
        }

        // Blocks are animated only on frames where health changed.
        if (lastHealth != health)
        {
            UpdateHealthBlocks();
        }

        lastHealth = health;
	}

	/// <summary>
	/// On a decrease, blocks below the new health get the recolor clip if the color state changed,
	/// and blocks from health up to lastHealth get the drop clip; e.g. 5 to 3 drops blocks 3 and 4
	/// (zero-based). On an increase the same rule runs over blocks up to the new health, passing
	/// true as PlayExt's second argument. Loops are capped at healthBlocks.Count.
	/// </summary>
	private void UpdateHealthBlocks()
	{
        var lastState = getColorStateByHealth(lastHealth);
        var currentState = getColorStateByHealth(health);
        bool changeState = lastState != currentState;
        var decr = lastHealth > health;
        if (decr)
        {
            for (int i = 0; i < Mathf.Min(lastHealth, healthBlocks.Count); ++i)
            {
                if (i + 1 <= health)
                {
                    if (changeState)
                        healthBlocks[i].GetComponent<Animation>().PlayExt(currentState.recolorBlockAnim);
                }
                else
                {
                    healthBlocks[i].GetComponent<Animation>().PlayExt(currentState.dropBlockAnim);
                }
            }
        }
        else
        {
            for (int i = 0; i < Mathf.Min(health, healthBlocks.Count); ++i)
            {
                if (i + 1 <= lastHealth)
                {
                    if (changeState)
                        healthBlocks[i].GetComponent<Animation>().PlayExt(currentState.recolorBlockAnim, true);
                }
                else
                {
                    healthBlocks[i].GetComponent<Animation>().PlayExt(currentState.dropBlockAnim, true);
                }
            }
        }
	}

    /// <summary>
    /// Returns the first state whose val is at or below health, so colorStates must be ordered from
    /// highest val down; e.g. vals 5, 3, 1 and health 4 give the val 3 entry. With no match the
    /// last entry is used, and an empty list throws.
    /// </summary>
    private ColorState getColorStateByHealth(int health)
    {
        var idx = colorStates.FindIndex(state => state.val <= health);
        if (idx < 0)
        {
            return colorStates[colorStates.Count - 1];
        }
        return colorStates[idx];
    }
}
