/*
 * Confirmation screen for a support solution. The static solution must be set before the screen is
 * pushed, since OnPush reads its message. OK pops the screen and applies the solution; Cancel pops
 * it and clears the profile's pending request id. Both then clear the static field.
 */
using UnityEngine;

public class ConfirmSolutionScreen : IScreen
{
    #region FIELDS
    [SerializeField]
	private UIButton ok;

	[SerializeField]
	private UIButton cancel;

	[SerializeField]
	private UILabel message;
	#endregion
	
	#region PROPERTIES
    public static NetworkModel.Support.Solution solution { get; set; }
	#endregion
	
	#region METHODS
    private void Awake()
	{
		ok.AddOnClick(OnOk);
		cancel.AddOnClick(OnCancel);
	}
    
    public override void OnPush()
    {
        base.OnPush();
        if(solution.Message != null)
            message.text = solution.Message;
        else
            message.text = string.Empty;
    }

	private void OnOk()
    {
        ScreenController.instance.PopScreen();
        SupportRequest.ApplySolution(solution);
        solution = null;
    }

    private void OnCancel()
    {
        ScreenController.instance.PopScreen();
        Settings.Instance.profile.ServiceData.RequestId = null;
        solution = null;
    }
    #endregion
}
