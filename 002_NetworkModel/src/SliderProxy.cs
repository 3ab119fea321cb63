/*
 * Exposes a scroll bar's value for dependency lookup under sliderName. While a bar is set, Update
 * copies its value every frame, which overwrites anything set through OnChange. SetValue writes
 * both the stored value and the bar, so it needs the bar to be set.
 */
using dependency;
using UnityEngine;

public class SliderProxy : MonoBehaviour
{
	public string sliderName;
	public UIScrollBar bar;

	public float value = 1f;

	public void OnChange(float newValue)
	{
		value = newValue;
	}

	void Awake()
	{
		DependencyInjectionExt.RegisterDependency(this, sliderName);
	}

	void OnDestroy()
	{
		DependencyInjectionExt.UnregisterDependency(this, sliderName);
	}

	void Update()
	{
		if (bar)
			value = bar.value;
	}

	public void SetValue(float val)
	{
		value = val;
		bar.value = val;
	}
}
