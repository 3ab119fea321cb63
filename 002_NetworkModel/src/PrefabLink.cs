/*
 * Instantiates a prefab in place of this object. For prefab names in the shared table, all links
 * with that name share one instance instead. A shared instance is reparented to whichever link was
 * enabled most recently. When that link is disabled, the instance moves back to the previous one,
 * and the holder drops it when the last link is destroyed. If a Tricolor alternative is listed, it
 * replaces the default prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabLink : MonoBehaviour
{

	[SerializeField]
	private GameObject       _prefab;

	private GameObject       _overridedPrefab;
	
	[SerializeField,Tooltip("Detect tricolor or Northwind platform")]
	private List<PrefabLinkByAlternativeEvent> AlternativePrefabs;

    /// <summary>
    /// Resolved lazily and cached; the name of the result decides whether sharing applies.
    /// </summary>
    GameObject       OverridedPrefab
	{ 
		get 
		{ 
			if (_overridedPrefab == null)
			{
				_overridedPrefab = GetOverridedPrefab();
			}
			return _overridedPrefab; 
		} 
		set 
		{ 
			if (_overridedPrefab == null)
			{
				_overridedPrefab = GetOverridedPrefab();
			}
			_overridedPrefab = value; 
		} 
	}
	
	private GameObject       GetOverridedPrefab()
	{
		var alternativePrefab = AlternativePrefabs.Find(alternative => alternative.AlternativeEvent == AlternativeEvent.Tricolor);
		return alternativePrefab == null ? _prefab : alternativePrefab.PrefabLink;
	}

	class Instance
	{
		public GameObject obj;
		public int refCount;
		public Transform newParent;
		public List<Transform> enableStack = new List<Transform>();

		/// <summary>
		/// Forgets the shared object and the enable order once the count reaches zero.
		/// </summary>
		public void DelRef() {
			if(--refCount <= 0){
				obj = null;
				enableStack.Clear();
			}
		}
	}

	//create singletone holders
	static Dictionary<string, Instance> singletones = new Dictionary<string, Instance>() {
		{ "TopInfoDesk", new Instance() },
		{ "TRICOLOR_TopInfoDesk", new Instance() },
		{ "tvOSControl", new Instance() }
	};

	private Instance singletoneRef = null;
	
	/// <summary>
	/// When this is true before Awake, a link does nothing, and with no holder its other callbacks
	/// do nothing either.
	/// </summary>
	public static bool ForcedDisabledRefs=false;

	void Awake() 
	{
		if(ForcedDisabledRefs) return;
		if (singletones.TryGetValue(OverridedPrefab.name, out singletoneRef))//If it's exists singletone holder
		{
			singletoneRef.refCount++;
			if(singletoneRef.obj == null)
			{
				singletoneRef.obj = Instantiate(OverridedPrefab);
				singletoneRef.obj.name = OverridedPrefab.name;
				singletoneRef.obj.SetActive(true);
			}
		}
		else//else create this object and use him
		{
			var obj = Instantiate(OverridedPrefab);
			obj.name = OverridedPrefab.name;
			
			// The child takes over this object's local pose and this object resets to identity, so
			// the instance ends up exactly where this object was.
			obj.transform.parent = transform;
			obj.transform.localScale = transform.localScale;
			obj.transform.localRotation = transform.localRotation;
			obj.transform.localPosition = transform.localPosition;
			
			transform.localScale = Vector3.one;
			transform.localRotation = Quaternion.identity;
			transform.localPosition = Vector3.zero;
			
			obj.SetActive(true);
			
			//temp experemental
			foreach (var particleSystem in GetComponentsInChildren<ParticleSystemRenderer>())
			{
				particleSystem.gameObject.AddComponent<ParticleSystemOptimizer>();
			}
		}
	}
	
	void SetTransform(Instance instance, Transform trs)
	{
		instance.obj.transform.parent = trs;
		instance.obj.transform.localScale = Vector3.one;
		instance.obj.transform.localRotation = Quaternion.identity;
		instance.obj.transform.localPosition = Vector3.zero;
		instance.newParent = null;
		// Toggling active again runs the instance's OnDisable and OnEnable after each move.
		instance.obj.SetActive(false);
		instance.obj.SetActive(true);
	}

	void OnEnable()
	{
		if (singletoneRef != null)
		{
			if (singletoneRef.enableStack.Contains(transform))
			{
				Debug.LogWarning("Duplicated transform!");
				singletoneRef.enableStack.Remove(transform);
			}
			singletoneRef.enableStack.Add(transform);
			SetTransform(singletoneRef, transform);
		}
	}

	void LateUpdate()
	{
		if(singletoneRef != null && singletoneRef.newParent)
		{
			SetTransform(singletoneRef, singletoneRef.newParent);
			singletoneRef.newParent = null;
		}
	}

	void OnDisable()
	{
		if (singletoneRef != null)
		{
			// The instance moves only when the top of the stack goes away. That move is deferred
			// to the LateUpdate of another active link sharing the holder.
			var lastIsMe = (MicroLinq.Last(singletoneRef.enableStack) == transform);
			singletoneRef.enableStack.Remove(transform);
			if (lastIsMe)
			{
				singletoneRef.newParent = MicroLinq.Last(singletoneRef.enableStack);
			}
		}
	}

	void OnDestroy()
	{
		if(singletoneRef != null)
		{
			singletoneRef.DelRef();
		}
	}
}
