/// <summary>
/// Offers a constructor and OnEnter and OnLeave hooks whose bodies do nothing, so calling them has
/// no effect.
/// </summary>
public class LogProfiler
{
	public LogProfiler(string message, int framesPerLog = 100)
	{
	}

	public void OnEnter()
	{
	}

	public void OnLeave()
	{
	}
}
