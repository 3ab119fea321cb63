/*
 * Copies the 0–1 inspector fill value onto the sibling sprite every frame, in edit mode too, so
 * animating the field drives the fill.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]

public class AnimatedFill : MonoBehaviour {
   
	private UISprite sprite;

	[Range(0, 1)]
	public float fillAmount = 1;
    
    void Awake()
	{
        sprite = GetComponent<UISprite>();
    }

    void Update()
    {
        sprite.fillAmount = fillAmount;
    }
}
