/*
 * Overrides chosen PostProcessor parameters for one camera context while active. Each field's
 * Action decides whether Update touches that field, and whether loading first copies its target
 * from the post-processor. Activation comes from Start, OnEnable, a trigger hit or an Activate
 * call. A static priority stack shared by every instance then decides which active instances
 * actually play. Update either blends from a saved snapshot by an external factor, or eases toward
 * the targets and stops after four times the time value.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class PostProcessorParams : MonoBehaviour
{
	/// <summary>
	/// DontChange leaves a value alone in Update. CopyFromPostprocessor overwrites the target with
	/// the post-processor's value on load. UserValue keeps the inspector value.
	/// </summary>
	public enum Action
	{
		DontChange,
		CopyFromPostprocessor,
		UserValue
	}

	/// <summary>
	/// Lists every active instance and tracks the highest priority among them. Only instances at
	/// that priority keep _isPlayingFlag set.
	/// </summary>
	private class ParamsStack
	{
		private int maxPriority;

		private List<PostProcessorParams> paramsStack = new List<PostProcessorParams>();

		/// <summary>
		/// Example: A at priority 0 is playing. Pushing B at 2 raises the maximum, clears A's flag
		/// and returns true; pushing C at 1 then returns false. Pushing an instance already listed
		/// only returns its current flag. Because the maximum never drops below 0, a negative
		/// priority never plays.
		/// </summary>
		internal bool Push(PostProcessorParams newPP)
		{
			if (paramsStack.Contains(newPP))
			{
				return newPP._isPlayingFlag;
			}
			if (maxPriority < newPP._priority)
			{
				maxPriority = newPP._priority;
				foreach (PostProcessorParams item in paramsStack)
				{
					if (item._priority < maxPriority)
					{
						item._isPlayingFlag = false;
					}
				}
			}
			paramsStack.Add(newPP);
			return maxPriority == newPP._priority;
		}

		/// <summary>
		/// Removing a lower-priority entry changes nothing else. Removing a top entry recomputes
		/// the maximum, with a floor of 0, and resumes every entry at that level. For example,
		/// popping B from A at 0, B at 2 and C at 1 makes C play while A stays off.
		/// </summary>
		internal void Pop(PostProcessorParams oldPP)
		{
			paramsStack.Remove(oldPP);
			if (oldPP._priority < maxPriority)
			{
				return;
			}
			maxPriority = 0;
			foreach (PostProcessorParams item in paramsStack)
			{
				maxPriority = Mathf.Max(maxPriority, item._priority);
			}
			foreach (PostProcessorParams item in paramsStack)
			{
				if (item._priority >= maxPriority)
				{
					item._isPlayingFlag = true;
				}
			}
		}
	}

	/// <summary>
	/// Snapshot of the post-processor taken by SaveParams. It is the start point for
	/// external-factor blending and the set of values PopParams restores.
	/// </summary>
	private class StoredParams
	{
		internal PostProcessor.BlurTechnique blurTechnique;

		internal float bloomThreshold;

		internal float bloomIntensity;

		internal float hdrGamma;

		internal float hdrMaxIntensity;

		internal Color colorize;

		internal float vignetteBeginRadius;

		internal float vignetteExpandRadius;

		internal Color vignetteColor;
	}

	[SerializeField]
	private Action blurTechniqueAction;

	[SerializeField]
	private Action bloomThresholdAction;

	[SerializeField]
	private Action bloomIntensityAction;

	[SerializeField]
	private Action hdrGammaAction;

	[SerializeField]
	private Action hdrMaxIntensityAction;

	[SerializeField]
	private Action colorizeAction;

	[SerializeField]
	private Action vignetteBeginRadiusAction;

	[SerializeField]
	private Action vignetteExpandRadiusAction;

	[SerializeField]
	private Action vignetteColorAction;

	[SerializeField]
	private Action curveFactorAction;

	[SerializeField]
	private PostProcessor.BlurTechnique blurTechnique;

	[SerializeField]
	private float bloomThreshold;

	[SerializeField]
	private float bloomIntensity = 1f;

	[SerializeField]
	private float hdrGamma;

	[SerializeField]
	private float hdrMaxIntensity = 4f;

	[SerializeField]
	private Color colorize = new Color(1f, 1f, 1f, 0f);

	[SerializeField]
	private float vignetteBeginRadius = 1f;

	[SerializeField]
	private float vignetteExpandRadius = 1f;

	[SerializeField]
	private Color vignetteColor = new Color(0f, 0f, 0f, 0f);

	[SerializeField]
	private float time = 0.5f;

	[SerializeField]
	private float beginRadiusFactor = 1f;

	[SerializeField]
	private float expandRadiusFactor = 1f;

	[SerializeField]
	private float distanceFactor = 1f;

	[SerializeField]
	private bool preview;

	[SerializeField]
	private bool activateOnStart;

	[SerializeField]
	private bool activateOnEnable;

	[SerializeField]
	private bool carActivator;

	private int _priority;

	private StoredParams _storedParams;

	/// <summary>
	/// Static, so a higher priority on one camera context also suppresses instances on the other
	/// context.
	/// </summary>
	private static ParamsStack _stack = new ParamsStack();

	/// <summary>
	/// Hand-off flag between an instance's Awake and the Awake of the split-screen copy that it
	/// instantiates.
	/// </summary>
	private static bool splitScreenCopy = false;

	private bool _isPlayingFlag;

	private float _time;

	private float _externalFactor;

	private bool _useExternalFactor;

	/// <summary>
	/// Selects the post-processor context and the split player index: 0, or 1 for the split-screen
	/// copy.
	/// </summary>
	private int cameraId;

	private Collider activator;

	/// <summary>
	/// carActivator is read only in Awake, so this changes which collider triggers activation only
	/// if it is called before Awake runs.
	/// </summary>
	public void SetActivationByCar()
	{
		activateOnStart = false;
		activateOnEnable = false;
		carActivator = true;
	}

	/// <summary>
	/// Setting true pushes onto the stack and keeps whatever the stack grants. Setting false pops,
	/// which can resume suppressed instances.
	/// </summary>
	private bool _isPlaying
	{
		get
		{
			return _isPlayingFlag;
		}
		set
		{
			if (value)
			{
				_isPlayingFlag = _stack.Push(this);
			}
			else
			{
				_stack.Pop(this);
				_isPlayingFlag = false;
			}
		}
	}

	public bool IsPlaying => _isPlaying;

	private void SaveParams(PostProcessor postProcessor)
	{
		postProcessor.SelectActiveContext(cameraId);
		if (_storedParams == null)
		{
			_storedParams = new StoredParams();
		}
		_storedParams.blurTechnique = postProcessor.blurTechnique;
		_storedParams.bloomThreshold = postProcessor.BloomThreshold;
		_storedParams.bloomIntensity = postProcessor.BloomIntensity;
		_storedParams.hdrGamma = postProcessor.HdrGamma;
		_storedParams.hdrMaxIntensity = postProcessor.HdrMaxIntensity;
		_storedParams.colorize = postProcessor.Colorize;
		_storedParams.vignetteBeginRadius = postProcessor.VignetteBeginRadius;
		_storedParams.vignetteExpandRadius = postProcessor.VignetteExpandRadius;
		_storedParams.vignetteColor = postProcessor.VignetteColor;
	}

	/// <summary>
	/// Applies every inspector value at once, ignoring the Actions, after saving the current values
	/// for PopParams.
	/// </summary>
	public void PushParams(PostProcessor postProcessor)
	{
		postProcessor.SelectActiveContext(cameraId);
		SaveParams(postProcessor);
		postProcessor.blurTechnique = blurTechnique;
		postProcessor.BloomThreshold = bloomThreshold;
		postProcessor.BloomIntensity = bloomIntensity;
		postProcessor.HdrGamma = hdrGamma;
		postProcessor.HdrMaxIntensity = hdrMaxIntensity;
		postProcessor.Colorize = colorize;
		postProcessor.VignetteBeginRadius = vignetteBeginRadius;
		postProcessor.VignetteExpandRadius = vignetteExpandRadius;
		postProcessor.VignetteColor = vignetteColor;
	}

	/// <summary>
	/// Restores the snapshot if one exists, then stops playing, which pops this instance off the
	/// stack.
	/// </summary>
	public void PopParams(PostProcessor postProcessor)
	{
		if (_storedParams != null)
		{
			postProcessor.blurTechnique = _storedParams.blurTechnique;
			postProcessor.BloomThreshold = _storedParams.bloomThreshold;
			postProcessor.BloomIntensity = _storedParams.bloomIntensity;
			postProcessor.HdrGamma = _storedParams.hdrGamma;
			postProcessor.HdrMaxIntensity = _storedParams.hdrMaxIntensity;
			postProcessor.Colorize = _storedParams.colorize;
			postProcessor.VignetteBeginRadius = _storedParams.vignetteBeginRadius;
			postProcessor.VignetteExpandRadius = _storedParams.vignetteExpandRadius;
			postProcessor.VignetteColor = _storedParams.vignetteColor;
		}
		_isPlaying = false;
	}

	private void Awake()
	{
		bool splitScreen = (Application.isPlaying ? Settings.SplitScreen : false);
		Collider collider = GetComponent<Collider>();
		// Instantiate runs the copy's Awake immediately. The copy sees the flag set, skips this
		// branch, takes cameraId 1 and clears the flag. The original then finds the flag false and
		// stays on context 0.
		if (Application.isPlaying && !splitScreenCopy && collider && splitScreen)
		{
			splitScreenCopy = true;
			GameObject copy = UnityEngine.Object.Instantiate(base.gameObject, base.transform.position, base.transform.rotation);
			copy.transform.parent = base.transform.parent;
		}
		if (splitScreenCopy)
		{
			cameraId = 1;
			splitScreenCopy = false;
		}
		// The car for this context is resolved by its split player name. Without a car, activator
		// stays null and triggers fall back to the camera check.
		if (Application.isPlaying && carActivator)
		{
			CarDragRace carDragRace = CarDragRace.holder.Resolve(Race.SplitPlayerNames[cameraId]);
			activator = (carDragRace ? carDragRace.collider : null);
		}
	}

	private void Start()
	{
		if (Application.isPlaying)
		{
			// Copies the CopyFromPostprocessor targets before any activation, so easing later
			// brings those fields back to their values at load time.
			LoadParametersFromPostProcessor(PostProcessor.instance);
		}
		if (activateOnStart)
		{
			Activate(useExternalFactor: false, 0f, storeParams: false);
		}
	}

	private void OnEnable()
	{
		if (activateOnEnable)
		{
			if (Application.isPlaying)
			{
				LoadParametersFromPostProcessor(PostProcessor.instance);
			}
			Activate(useExternalFactor: false, 0f, storeParams: false);
		}
	}

	/// <summary>
	/// The snapshot is taken only when asked, or when using an external factor, because Update's
	/// external branch lerps from it. Blur technique switches at once because Update never eases
	/// it. Resetting _time makes a repeat call restart the easing. If the stack refuses this
	/// priority, the instance waits in the list until higher-priority ones leave.
	/// </summary>
	public void Activate(bool useExternalFactor = false, float externalFactor = 0f, bool storeParams = false, int priority = 0)
	{
		PostProcessor.instance.SelectActiveContext(cameraId);
		if (storeParams || useExternalFactor)
		{
			SaveParams(PostProcessor.instance);
		}
		if (blurTechniqueAction != Action.DontChange)
		{
			PostProcessor.instance.blurTechnique = blurTechnique;
		}
		_priority = priority;
		_useExternalFactor = useExternalFactor;
		_externalFactor = externalFactor;
		_isPlaying = true;
		_time = 0f;
	}

	public void SetFactor(float externalFactor)
	{
		_externalFactor = externalFactor;
	}

	/// <summary>
	/// Ignored outside a race. With a resolved car collider only that collider activates; otherwise
	/// only this context's main camera does.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (Race.Instance)
		{
			if (activator)
			{
				if (other == activator)
				{
					Activate(useExternalFactor: false, 0f, storeParams: false);
				}
			}
			else if (other.gameObject.GetComponent<Camera>() == Race.Instance.MainCameras[cameraId])
			{
				Activate(useExternalFactor: false, 0f, storeParams: false);
			}
		}
	}

	private void LoadParametersFromPostProcessor(PostProcessor postProcessor)
	{
		postProcessor.SelectActiveContext(cameraId);
		if (blurTechniqueAction == Action.CopyFromPostprocessor)
		{
			blurTechnique = postProcessor.blurTechnique;
		}
		if (bloomThresholdAction == Action.CopyFromPostprocessor)
		{
			bloomThreshold = postProcessor.BloomThreshold;
		}
		if (bloomIntensityAction == Action.CopyFromPostprocessor)
		{
			bloomIntensity = postProcessor.BloomIntensity;
		}
		if (hdrGammaAction == Action.CopyFromPostprocessor)
		{
			hdrGamma = postProcessor.HdrGamma;
		}
		if (hdrMaxIntensityAction == Action.CopyFromPostprocessor)
		{
			hdrMaxIntensity = postProcessor.HdrMaxIntensity;
		}
		if (colorizeAction == Action.CopyFromPostprocessor)
		{
			colorize = postProcessor.Colorize;
		}
		if (vignetteBeginRadiusAction == Action.CopyFromPostprocessor)
		{
			vignetteBeginRadius = postProcessor.VignetteBeginRadius;
		}
		if (vignetteExpandRadiusAction == Action.CopyFromPostprocessor)
		{
			vignetteExpandRadius = postProcessor.VignetteExpandRadius;
		}
		if (vignetteColorAction == Action.CopyFromPostprocessor)
		{
			vignetteColor = postProcessor.VignetteColor;
		}
	}

	/// <summary>
	/// Leaving the stack on destroy keeps a dead entry from holding the maximum priority.
	/// </summary>
	private void OnDestroy()
	{
		if (_isPlaying)
		{
			_isPlaying = false;
		}
	}

	private void Update()
	{
		if (!_isPlaying)
		{
			return;
		}
		// _time advances only while playing, so a suppressed instance resumes its easing where it
		// stopped.
		_time += Time.deltaTime;
		PostProcessor instance = PostProcessor.instance;
		instance.SelectActiveContext(cameraId);
		// Example: an external factor of 0.25, with stored bloom intensity 1 and target 3, gives
		// 1.5. This mode never ends by itself; it plays until popped.
		if (_useExternalFactor)
		{
			float t = Mathf.Clamp01(_externalFactor);
			if (bloomThresholdAction != Action.DontChange)
			{
				instance.BloomThreshold = Mathf.Lerp(_storedParams.bloomThreshold, bloomThreshold, t);
			}
			if (bloomIntensityAction != Action.DontChange)
			{
				instance.BloomIntensity = Mathf.Lerp(_storedParams.bloomIntensity, bloomIntensity, t);
			}
			if (hdrGammaAction != Action.DontChange)
			{
				instance.HdrGamma = Mathf.Lerp(_storedParams.hdrGamma, hdrGamma, t);
			}
			if (hdrMaxIntensityAction != Action.DontChange)
			{
				instance.HdrMaxIntensity = Mathf.Lerp(_storedParams.hdrMaxIntensity, hdrMaxIntensity, t);
			}
			if (colorizeAction != Action.DontChange)
			{
				instance.Colorize = _storedParams.colorize * (1f - t) + colorize * t;
			}
			if (vignetteBeginRadiusAction != Action.DontChange)
			{
				instance.VignetteBeginRadius = Mathf.Lerp(_storedParams.vignetteBeginRadius, vignetteBeginRadius, t);
			}
			if (vignetteExpandRadiusAction != Action.DontChange)
			{
				instance.VignetteExpandRadius = Mathf.Lerp(_storedParams.vignetteExpandRadius, vignetteExpandRadius, t);
			}
			if (vignetteColorAction != Action.DontChange)
			{
				instance.VignetteColor = _storedParams.vignetteColor * (1f - t) + vignetteColor * t;
			}
		}
		else
		{
			float deltaT;
			// Each frame closes dt/time of the remaining gap; with time 0.5 and 0.02 s frames,
			// that is 4 percent. After 4 × time seconds (2 s here) the step is 1, which lands
			// exactly on the targets and stops playback. The values then stay there. With time 0
			// the first frame already snaps to the targets.
			if (_time >= time * 4f)
			{
				deltaT = 1f;
				_isPlaying = false;
			}
			else
			{
				deltaT = Time.deltaTime / time;
			}
			// Curve factors are eased only in this mode; the external branch leaves them alone.
			if (curveFactorAction != Action.DontChange)
			{
				instance.DistanceFactor += deltaT * (distanceFactor - instance.DistanceFactor);
				instance.ExpandRadiusFactor += deltaT * (expandRadiusFactor - instance.ExpandRadiusFactor);
				instance.BeginRadiusFactor += deltaT * (beginRadiusFactor - instance.BeginRadiusFactor);
			}
			if (bloomThresholdAction != Action.DontChange)
			{
				instance.BloomThreshold += deltaT * (bloomThreshold - instance.BloomThreshold);
			}
			if (bloomIntensityAction != Action.DontChange)
			{
				instance.BloomIntensity += deltaT * (bloomIntensity - instance.BloomIntensity);
			}
			if (hdrGammaAction != Action.DontChange)
			{
				instance.HdrGamma += deltaT * (hdrGamma - instance.HdrGamma);
			}
			if (hdrMaxIntensityAction != Action.DontChange)
			{
				instance.HdrMaxIntensity += deltaT * (hdrMaxIntensity - instance.HdrMaxIntensity);
			}
			if (colorizeAction != Action.DontChange)
			{
				instance.Colorize += deltaT * (colorize - instance.Colorize);
			}
			if (vignetteBeginRadiusAction != Action.DontChange)
			{
				instance.VignetteBeginRadius += deltaT * (vignetteBeginRadius - instance.VignetteBeginRadius);
			}
			if (vignetteExpandRadiusAction != Action.DontChange)
			{
				instance.VignetteExpandRadius += deltaT * (vignetteExpandRadius - instance.VignetteExpandRadius);
			}
			if (vignetteColorAction != Action.DontChange)
			{
				instance.VignetteColor += deltaT * (vignetteColor - instance.VignetteColor);
			}
		}
	}
}
