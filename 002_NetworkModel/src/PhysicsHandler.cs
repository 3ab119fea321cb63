/*
 * Keeps one static list of active physics handlers, sorted by ascending Priority(), and runs each
 * handler's lazy Init() and then FixedUpdateImpl() on every physics step. Handlers join the list
 * in Awake or OnEnable, and their slot is set to null on disable or destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class PhysicsHandler : MonoBehaviour
{
	public bool Started  { get; private set; }
	public bool Inited  { get; private set; }

	static List<PhysicsHandler> _physicsHandlers = new List<PhysicsHandler>();

	public static List<PhysicsHandler> PhysicsHandlers
	{
		get { return _physicsHandlers; }
	}

	/// <summary>
	/// Shared by all handlers: when set, every FixedUpdate returns before Init or FixedUpdateImpl.
	/// </summary>
	static bool _emptyFixedUpdate = false;

	public static bool EmptyFixedUpdate
	{
		get { return _emptyFixedUpdate; }
		set { _emptyFixedUpdate = value; }
	}

	protected virtual float Priority()
	{
		return 0;
	}

	public virtual void Awake()
	{
		Add();
	}

	void Add()
	{
		float priority = Priority();
		int index = _physicsHandlers.Count - 1;
		while( index >= 0 )
		{
			// Null slots are skipped, and equal priorities stop the scan, so a new handler goes
			// after its peers. For example, adding priority 2 to [0,0,5] inserts at index 2.
			if( _physicsHandlers[index] == null || priority < _physicsHandlers[index].Priority() ) --index;
			else break;
		}
		_physicsHandlers.Insert( index + 1, this );
	}

	public virtual void Start()
	{
		Started = true;
	}

	public virtual void Init()
	{
	}

	public virtual void OnEnable()
	{
		if( !_physicsHandlers.Contains( this ) ) Add();
	}

	/// <summary>
	/// The slot is set to null rather than removed, so the other indices stay in place. Clearing
	/// Inited makes Init() run again after re-enabling.
	/// </summary>
	public virtual void OnDisable()
	{
		var ind = _physicsHandlers.IndexOf( this );
		if( ind != -1 ) _physicsHandlers[ind] = null;
		Inited = false;
	}

	public virtual void OnDestroy()
	{
		int index = _physicsHandlers.IndexOf(this);
		if( index != -1 ) _physicsHandlers[index] = null;
	}

	public void FixedUpdate()
	{
		if( _emptyFixedUpdate ) return;
		// Init() runs on the first physics step after each enable, not in Awake or Start.
		if( !Inited )
		{
			Inited = true;
			Init();
		}
		FixedUpdateImpl();
	}

	public abstract void FixedUpdateImpl();
}
