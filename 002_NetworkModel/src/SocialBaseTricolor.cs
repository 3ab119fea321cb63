/// <summary>
/// Social backend that always reports being signed in with cloud save enabled; Awake initialises
/// GSGroupSaveManager, saving clears needSave and hands off to it, and loading does nothing.
/// </summary>
public class SocialBaseTricolor : SocialBase
{
	protected override void Awake()
	{
		base.Awake();
		GSGroupSaveManager.Init();
	}

	public override bool IsSignIn()
	{
		return true;
	}

	public override string Name()
	{
		return "SocialBaseTricolor";
	}

	public override bool IsCloudSaveEnabled()
	{
		return true;
	}

	public override global::System.Collections.IEnumerator SaveToCloud(bool force)
	{
		needSave = false;
		yield return GSGroupSaveManager.SaveToCloud(force);
	}

	public override global::System.Collections.IEnumerator LoadFromCloud(bool force = false)
	{
		yield break;
	}
}
