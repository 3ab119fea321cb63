public partial class ParametersDrivenCameraController
{
	/// <summary>
	/// Phase values the inertia helpers step through; Wait is the default value.
	/// </summary>
	private enum InertiaEffectState
	{
		Wait,
		Phase1,
		Phase2,
		Phase3
	}

	private enum State
	{
		Race,
		Finish
	}
}
