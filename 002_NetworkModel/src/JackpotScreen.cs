/// <summary>Screen showing the jackpot (prefab "TRICOLOR_jackpot").</summary>
public class JackpotScreen : IScreen
{
}
