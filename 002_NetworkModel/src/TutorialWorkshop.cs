using System.Collections;

/// <summary>
/// Подсказки для мастерской
/// </summary>
public class TutorialWorkshop: TutorialBase
{
	protected override IEnumerator Activate()
	{
		// Ends at once, so no workshop tips are shown.
		yield break;
	}
}
