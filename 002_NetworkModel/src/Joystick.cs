/*
 * Static wrapper over Unity's Input for keys and up to two gamepads. Key queries pass through an
 * identity remap straight to Input. Axis reads rescan connected pads once per frame by counting
 * the names from Input.GetJoystickNames. They return 0 when that slot's type fails the filter, and
 * otherwise map each logical axis to a named Input axis, with a _1 suffix for the second pad.
 */
using UnityEngine;

public class Joystick
{
	/// <summary>
	/// Frame of the last joystick-name scan; it starts at -1, which differs from every frame count,
	/// so the first axis read always scans.
	/// </summary>
	static int frameCheck = -1;
	public enum JoysicId
	{
		Joysic1 = 0,
		Joysic2 = 1,
		All = 2
	}
	public enum JoysticType
	{
		None = 0,
		Gamepad = 1,
		Remote = 2,
		All = 3
	}
	static int axesNum = System.Enum.GetValues(typeof(UIAxesList.AxesName)).Length;
	struct CacheEntry
	{
		public int frameCount;
		public float value;
	}
	/// <summary>
	/// One entry per axis per pad at index axis + axesNum * pad, so with N axes pad 1's entries
	/// start at N.
	/// </summary>
	static CacheEntry[] _cache= new CacheEntry[axesNum * 2];
	/// <summary>
	/// Types of pads 0 and 1, filled by the scan in GetAxis; they default to None until the first
	/// axis read.
	/// </summary>
	static JoysticType[] jtypes = new JoysticType[2];
	public static bool GetKey(KeyCode keyCode)
	{
		return Input.GetKey(RemapKeyCode(keyCode));
	}
	public static bool GetKeyDown(KeyCode keyCode)
	{
		return Input.GetKeyDown(RemapKeyCode(keyCode));
	}
	public static bool GetKeyUp(KeyCode keyCode)
	{
		return Input.GetKeyUp(RemapKeyCode(keyCode));
	}
	static KeyCode RemapKeyCode(KeyCode keyCode)
	{
		return keyCode;
	}
	public static JoysticType GetJoysticType(int joystic)
	{
		// Indexes of 2 or more report All instead of reading the array.
		if(joystic < jtypes.Length)
			return jtypes[joystic];
		
		return JoysticType.All;
	}
	public static bool IsJoystickConnected_AtLeastOne(JoysticType type)
	{
		for(int i = 0; i < jtypes.Length; i++)
		{
			JoysticType jt = jtypes[i];
			if( jt == type )
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// True when every slot is empty or of the given type, so it is also true when no pad is
	/// connected at all.
	/// </summary>
	public static bool IsJoystickConnected_AllOfType(JoysticType type)
	{
		for(int i = 0; i < jtypes.Length; i++)
		{
			JoysticType jt = jtypes[i];
			if( jt != type && jt != JoysticType.None)
			{
				return false;
			}
		}
		return true;
	}
	public static float GetAxis(UIAxesList.AxesName axis, JoysicId jid, JoysticType type = JoysticType.All)
	{
		// All adds both pads' readings, so 0.5 on pad 0 and -0.5 on pad 1 give 0.
		if(jid==JoysicId.All)
		{
			return GetAxis(axis, 0, type) + GetAxis(axis, 1, type);
		}else
			return GetAxis(axis, (int)jid, type);
	}

	public static float GetAxis(UIAxesList.AxesName axis, int joysticNum, JoysticType typeFilter)
	{
		int frame = Time.frameCount;
		CacheEntry ent = _cache[(int)axis + axesNum * joysticNum];
		// Pad types refresh only on the first axis read of a frame; frames with no read leave them
		// unchanged.
		if(frameCheck != frame)
		{
			frameCheck = frame;
			string[] names = Input.GetJoystickNames();
			for(int i = 0; i < 2; ++i)
			{
				// The type depends only on how many names Unity reports: with one name, slot 0 is
				// Gamepad and slot 1 is None; Remote is never assigned here.
				jtypes[i] = (i >= names.Length)?JoysticType.None:JoysticType.Gamepad;
			}
		}
		JoysticType jtype = jtypes[joysticNum];
		// The filter is a bitmask: Gamepad(1) & All(3) passes, Gamepad(1) & Remote(2) is 0, and an
		// empty slot (None) fails every filter.
		if( (typeFilter & jtype) ==JoysticType.None )
		{
			return 0;
		}
		if(ent.frameCount != frame)
		{
			ent.value = GetAxisInternal(axis, joysticNum, jtype);
			ent.frameCount = frame;
		}
		
		return ent.value;
	}

	/// <summary>
	/// Pad 0 uses the base Input axis names and pad 1 the same names with _1. The right-stick
	/// vertical and both cross axes are negated, and TriggerLeftRight is the sum of axes 7 and 8.
	/// Any other axis gives 0.
	/// </summary>
	static float GetAxisInternal(UIAxesList.AxesName axis, int joysticNum, JoysticType jtype)
	{
		if(joysticNum==0)
		{
			switch(axis)
			{
				case UIAxesList.AxesName.LeftStickHorizontal:
					return Input.GetAxis("Horizontal");
				case UIAxesList.AxesName.LeftStickVertical:
					return Input.GetAxis("Vertical");
				case UIAxesList.AxesName.RightStickHorizontal:
					return Input.GetAxis("Axis 3");
				case UIAxesList.AxesName.RightStickVertical:
					return -Input.GetAxis("Axis 4");
				case UIAxesList.AxesName.CrossHorizontal:
					return -Input.GetAxis("Axis 5");
				case UIAxesList.AxesName.CrossVertical:
					return -Input.GetAxis("Axis 6");
				case UIAxesList.AxesName.TriggerLeftRight:
					return Input.GetAxis("Axis 7") + Input.GetAxis("Axis 8");
				case UIAxesList.AxesName.TriggerLeftOnly:
					return Input.GetAxis("Axis 7");
				case UIAxesList.AxesName.TriggerRightOnly:
					return Input.GetAxis("Axis 8");
			}
		}else
		{
			switch(axis)
			{
				case UIAxesList.AxesName.LeftStickHorizontal:
					return Input.GetAxis("Horizontal_1");
				case UIAxesList.AxesName.LeftStickVertical:
					return Input.GetAxis("Vertical_1");
				case UIAxesList.AxesName.RightStickHorizontal:
					return Input.GetAxis("Axis 3_1");
				case UIAxesList.AxesName.RightStickVertical:
					return -Input.GetAxis("Axis 4_1");
				case UIAxesList.AxesName.CrossHorizontal:
					return -Input.GetAxis("Axis 5_1");
				case UIAxesList.AxesName.CrossVertical:
					return -Input.GetAxis("Axis 6_1");
				case UIAxesList.AxesName.TriggerLeftRight:
					return Input.GetAxis("Axis 7_1") + Input.GetAxis("Axis 8_1");
				case UIAxesList.AxesName.TriggerLeftOnly:
					return Input.GetAxis("Axis 7_1");
				case UIAxesList.AxesName.TriggerRightOnly:
					return Input.GetAxis("Axis 8_1");
			}
		}
		return 0.0f;
	}
}
