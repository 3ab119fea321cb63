/*
 * Fetches jackpot parameters and then animates the jackpot value locally, growing it linearly over
 * time until it reaches the end value, at which point fresh parameters are fetched. The helper is
 * a lazily created component under the service container's object. Init runs the fetch, stores the
 * response and starts the update coroutine only on success, while Jackpot and IsLoading expose its
 * state statically.
 */
using System.Collections;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Events;
using com.selsario.services;
using System;
using Assets.Scripts.Network.JcJackpotService.Extensions;

[Serializable]
public class JcJackpotEvent : UnityEvent<decimal>
{
}

public class JcJackpotServiceHelper : MonoBehaviour
{
    #region OTHER PRIVATE
    private const float DelayBeforeUpdate = 1.2f;

    private DateTime _startDateTime;
    private bool _isLoading;
	/// <summary>
	/// int.MinValue marks that no value has been computed yet; Init resets it to this before each
	/// fetch.
	/// </summary>
	private decimal _jackpot = int.MinValue;

    private static JcJackpotServiceHelper _instance;

	private JackpotServiceInfoResponse _jackpotInfo;
	private decimal _jackpotEndValue;

	private Coroutine _updateCoroutine;
	#endregion OTHER PRIVATE

	#region EVENTS
	public JcJackpotEvent OnJackpot = new JcJackpotEvent();
	#endregion events
	
    #region PROPERTIES
	public static decimal Jackpot
	{
		get { return Instance._jackpot; }
		private set { Instance._jackpot = value; }
	}
	
    public static bool IsLoading { get { return Instance._isLoading; } }
	#endregion properties
	
	#region UNITY
	private static JcJackpotServiceHelper Instance
    {
        get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("JcJackpotServiceHelper");
				go.transform.SetParent(JcServiceContainer.GameObject.transform);
				_instance = go.AddComponent<JcJackpotServiceHelper>();
			}
			return _instance;
		}
    }
	#endregion unity
	
    #region PUBLIC
    /// <summary>
    /// onComplete receives true only when a response arrived with Success. A null response or any
    /// other result gives false and starts no update routine.
    /// </summary>
    public static IEnumerator Init(Action<bool> onComplete)
	{
		Instance._isLoading = true;
		JackpotServiceInfoResponse jackpotInfoResponse = null;
		Instance._jackpot = int.MinValue;

		yield return JcJackpotServiceWorker.GetJakpotInfo(JcLoginServiceWorker.GetAccessToken(),
		result =>
		{
		    jackpotInfoResponse = result;
		});
		
		Instance._jackpotInfo = jackpotInfoResponse;

		Instance._isLoading = false;

	    var initResult = false;
		if (jackpotInfoResponse != null && jackpotInfoResponse.Result == JackpotServiceResult.Success)
		{
			Instance.StartUpdateRoutine();
            initResult = true;
		}

	    if (onComplete != null)
		{
            onComplete(initResult);
		}
	}
	#endregion public
	
	#region METHODS
	private void StartUpdateRoutine()
	{
		_startDateTime = DateTime.Now;
		_jackpotEndValue = Convert.ToDecimal(_jackpotInfo.JackpotEndValue);

		// Stops the previous routine so that a restart replaces it instead of adding a second one.
		if (_updateCoroutine != null)
		{
			StopCoroutine(_updateCoroutine);
		}

		_updateCoroutine = StartCoroutine(UpdateAsync());
	}

	private IEnumerator UpdateAsync()
	{
		do
		{
			// Value = start + elapsed days * per-day rate. For example, a start of 1000 and a rate
			// of 240 give 1060 after six hours (0.25 days).
			Jackpot = Convert.ToDecimal(_jackpotInfo.JackpotStartValue +
				(DateTime.Now - _startDateTime).TotalDays * _jackpotInfo.JackpotPerday);
			
			if (Jackpot > _jackpotEndValue)
			{
				Jackpot = _jackpotEndValue;
			}

			// Listeners see each grown value, the end value last.
			if (OnJackpot != null)
			{
				OnJackpot.Invoke(Jackpot);
			}

			yield return new WaitForSeconds(DelayBeforeUpdate);
		} while (Jackpot < _jackpotEndValue);

		// Once the value is capped, the loop ends after one more wait and the parameters are
		// fetched again; a failed fetch shows the delayed disconnect message.
		yield return Init(result =>
		{
		    if (!result)
		    {
		        GSServerConnectionSceneManager.ShowDelayedDisconnectMessage();
		    }
		});
	}
	#endregion methods
}
