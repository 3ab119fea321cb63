/*
 * Lets the player position, rotate and scale a decal on a car by turning input into edits of the
 * current CarDecalDesc. SetCarDecalDesc picks the decal and the car's projection plane for one
 * view. Update then steps a small state machine and, while placing, reads the nested InputWrapper
 * once per frame and applies its rotate, scale and move values to the description. InputWrapper
 * reduces mouse input in the editor or WebGL, a joystick on the TV build and touches elsewhere to
 * the same rotate, scale and move outputs. Every change sets needApply, and the static editState
 * chooses which edit the joystick drives.
 */
using dr3d.model;
using UnityEngine;

public partial class DecalPlacer : MonoBehaviour
{
	/// <summary>
	/// Set in Start. The static carTapZone reads through it, so carTapZone only works after a
	/// DecalPlacer has started.
	/// </summary>
	static DecalPlacer instance;

	CarShower		carShower;
	InputWrapper	inputWrapper;
	CarDecalDesc	currentDecalDesc;	
	ProjectionPlane plane;

	public UIWidget	tapZone;

	/// <summary>
	/// Raised whenever angle, scale or position changes; nothing here clears it.
	/// </summary>
	public bool		needApply;
	/// <summary>
	/// While true, Update does nothing, which freezes all edits.
	/// </summary>
	public bool		blocked;
	/// <summary>
	/// Shared with InputWrapper on the TV build; it selects whether joystick input moves, rotates
	/// or scales the decal.
	/// </summary>
	public static TvOSEditState editState;
	DecalEditState	decalEditState;

	private void ResolveDependencies()
	{
		carShower = CarShower.holder.Resolve();
	}

	public static UIWidget carTapZone
	{
		get {
			return instance.tapZone;
		}
	}

	/// <summary>
	/// Resets the state machine to Initial and replaces the InputWrapper, so finger slots and input
	/// left over from an earlier decal are dropped. The view index maps 0 to LEFT, 1 to TOP and 2
	/// to RIGHT; any other value keeps LEFT. Needs carShower, which is resolved in Start.
	/// </summary>
	public void SetCarDecalDesc(CarDecalDesc decalDesc, int view)
	{
		currentDecalDesc	= new CarDecalDesc ();
		decalEditState		= DecalEditState.Initial;

		inputWrapper = new InputWrapper();
		currentDecalDesc = decalDesc;
		var v = DecalView.LEFT;
		switch (view)
		{
			case 0:
				v = DecalView.LEFT;
				break;
			case 1:
				v = DecalView.TOP;
				break;
			case 2:
				v = DecalView.RIGHT;
				break;
		}
		// The plane turns screen rays into 2D decal coordinates for the drag handling in Update.
		plane = carShower.carVisual.carPaint.GetProjectionPlane (v);
	}

	public CarDecalDesc GetCarDecalDesc()
	{
		return currentDecalDesc;
	}

	void Start () 
	{
		ResolveDependencies();
		instance = this;
	}

	void OnEnable () {}

    private void Update()
    {
        // Nothing is edited until a decal with an id and a plane both exist, and nothing is edited
        // while blocked.
        if (currentDecalDesc == null || currentDecalDesc.decalId == null || plane == null || blocked)
            return;

        // Initial and BeginPlacing each last one frame, so input is first read on the third frame
        // after SetCarDecalDesc. Idle and EndPlacing do no editing.
        switch (decalEditState)
        {
            case DecalEditState.Initial:
                decalEditState = DecalEditState.BeginPlacing;
                break;
            case DecalEditState.Idle:
                break;
            case DecalEditState.BeginPlacing:
                if (currentDecalDesc != null)
                    decalEditState = DecalEditState.DoPlacing;
                break;
            case DecalEditState.DoPlacing:
                {
                    if (currentDecalDesc == null || inputWrapper == null)
                        return;

                    inputWrapper.Update();

                    float rotate = inputWrapper.rotate;

                    if (rotate != 0)
                    {
                        // Keeps the angle in 0..360. For example, 350 plus a rotate of 20 gives
                        // 370, which becomes 10.
                        currentDecalDesc.angle += rotate;
                        while (currentDecalDesc.angle > 360)
                            currentDecalDesc.angle -= 360;

                        while (currentDecalDesc.angle < 0)
                            currentDecalDesc.angle += 360;

                        needApply = true;

                    }

                    // Here scale is a per-frame multiplier, where 1 means no change.
                    float scale = inputWrapper.scale;

                    float currScale = currentDecalDesc.scale;

                    var _MaxScale = 5;
                    var _MinScale = 0.05f;

                    // The result is clamped to 0.05..5. For example, currScale 2 with a multiplier
                    // of 3 gives 6, which is stored as 5.
                    float calculatedScale = Mathf.Min(scale * currScale, _MaxScale); // limit max scale in game

                    calculatedScale = Mathf.Max(calculatedScale, _MinScale);         // limit min scale in game

                    // Multipliers below 0.5 are ignored and the current scale is kept. This also
                    // discards the TV joystick scale value and the 0 set in the Nothing state,
                    // which are not ratios.
                    if (scale < 0.5f)
                    {
                        calculatedScale = currScale;
                    }




                    // On TV in Scale mode the stick value is added rather than multiplied. With
                    // currScale 1 and x+y of 1, _scale is 0.02 and the result is 0.75 × 0.02 + 1 =
                    // 1.015, followed by the same 0.05..5 clamp.
                    if (Settings.TvVersion)
                    {
                        if (editState == TvOSEditState.Scale)
                        {
                            calculatedScale = 0.75f * inputWrapper.scale + currScale;   // magic number 0.75 just for ease scale editing with joystick

                            calculatedScale = Mathf.Min(calculatedScale, _MaxScale);

                            calculatedScale = Mathf.Max(calculatedScale, _MinScale);
                        }
                    }

                    // needApply is raised only when the stored scale actually changes.
                    if (calculatedScale != currScale)
                    {
                        currentDecalDesc.scale = calculatedScale;
                        needApply = true;
                    }

                    Vector2 prevTouchPos = Vector2.zero;
                    Vector2 curTouchPos = Vector2.zero;

                    // Both screen points are projected onto the plane, and their difference is the
                    // drag in decal coordinates.
                    if (inputWrapper.Move(out prevTouchPos, out curTouchPos))
                    {
                        Camera mainCam = Camera.main;

                        Vector2 p1 = plane.intersectRay(mainCam.ScreenPointToRay(new Vector3(prevTouchPos.x,
                                                                                             prevTouchPos.y,
                                                                                             0)));

                        Vector2 p2 = plane.intersectRay(mainCam.ScreenPointToRay(new Vector3(curTouchPos.x,
                                                                                             curTouchPos.y,
                                                                                             0)));

                        Vector2 amount = p2 - p1;

                        if (Settings.TvVersion)
                        {
                            if (editState == TvOSEditState.Move)
                            {
                                currentDecalDesc.x += amount.x;
                                currentDecalDesc.y += amount.y;
                            }
                            else
                            {
                                // On TV, moves apply only in Move mode. Returning here skips the
                                // clamp and needApply for this frame, but rotation or scale edits
                                // made earlier in the frame remain.
                                return;
                            }
                        }
                        else
                        {
                            // For touch and mouse, a drag counts only when the last UI hit was the
                            // tap zone collider. Dragging over other widgets leaves the position
                            // alone.
                            if (UICamera.lastHit.collider != tapZone.GetComponent<Collider>())
                                return;

                            currentDecalDesc.x += amount.x;
                            currentDecalDesc.y += amount.y;
                        }

                        // The allowed range widens with scale, so a larger decal can sit further
                        // past the plane's edge. At scale 1, x and y are clamped to -0.75..1.75;
                        // at scale 0.05, to -0.275..1.275.
                        float maxX = 1.25f + 0.5f * calculatedScale;
                        float maxY = 1.25f + 0.5f * calculatedScale;
                        float minX = -0.25f - 0.5f * calculatedScale;
                        float minY = -0.25f - 0.5f * calculatedScale;
                        if (currentDecalDesc.x > maxX)
                            currentDecalDesc.x = maxX;
                        if (currentDecalDesc.y > maxY)
                            currentDecalDesc.y = maxY;
                        if (currentDecalDesc.x < minX)
                            currentDecalDesc.x = minX;
                        if (currentDecalDesc.y < minY)
                            currentDecalDesc.y = minY;
                        needApply = true;
                    }
                    break;
                }
            case DecalEditState.EndPlacing:
                decalEditState = DecalEditState.Idle;
                break;
        }
    }

    /// <summary>
    /// Tracks placement progress; DoPlacing is the only state that reads input.
    /// </summary>
    private enum DecalEditState
    {
        Initial,
        Idle,
        BeginPlacing,
        DoPlacing,
        EndPlacing
    }

    /// <summary>
    /// Chooses which edit the joystick controls on the TV build; Nothing zeroes the joystick
    /// outputs.
    /// </summary>
    public enum TvOSEditState
    {
        Move,
        Rotate,
        Scale,
        Nothing
    }

    private partial class InputWrapper
	{
		/// <summary>
		/// These are the per-frame outputs. _scale is a multiplier (1 means no change) except on
		/// TV, _rotate is a change in degrees, and _move says a drag happened this frame.
		/// </summary>
		float _scale = 1.0f;
		float _rotate;
		bool _move;
		Vector3 _prevPosition = Vector3.zero;

		/// <summary>
		/// Finger slots, where an id of -1 marks an empty slot. Slot 1 drives moves, and slot 2
		/// joins it for pinch and twist. Mouse buttons use id 0.
		/// </summary>
		Vector3 finger1_position = Vector3.zero;
		int		finger1_id = -1;

		Vector3 finger2_position = Vector3.zero;
		int		finger2_id = -1;

		public float scale
		{
			get {
				return _scale; 
			}
		}
		
		public float rotate
		{
			get {
				return _rotate;
			}
		}

        /// <summary>
        /// Called once per DoPlacing frame. It picks one input source and overwrites the outputs
        /// from it.
        /// </summary>
        public void Update()
        {
            if ((Application.isEditor && !Settings.TvVersion) || Application.platform == RuntimePlatform.WebGLPlayer)
            {

                // The scroll wheel rotates, with its axis value scaled by 10.
                _rotate = Input.GetAxis("Mouse ScrollWheel") * 10;

                float deltaScale = 0;

                // A right-button drag scales. The pixels moved right plus the pixels moved up
                // since the last frame become deltaScale.
                if (Input.GetMouseButtonDown(1))
                {
                    finger2_id = 0;
                    finger2_position = Input.mousePosition;
                }
                else if (Input.GetMouseButtonUp(1) && finger2_id != -1)
                {
                    finger2_id = -1;
                    deltaScale = Input.mousePosition.x - finger2_position.x + Input.mousePosition.y - finger2_position.y;
                }
                else if (Input.GetMouseButton(1) && finger2_id != -1)
                {
                    deltaScale = Input.mousePosition.x - finger2_position.x + Input.mousePosition.y - finger2_position.y;
                    finger2_position = Input.mousePosition;
                }

                // The exponential mapping makes opposite drags cancel. For example, +50 pixels
                // gives e^0.5 ≈ 1.65, -50 gives ≈ 0.61, and no drag gives exactly 1. A drag of
                // about -70 pixels in one frame gives ≈ 0.497, which is under the 0.5 cutoff in
                // DecalPlacer.Update, so it is ignored.
                _scale = Mathf.Exp(deltaScale * 0.01f);

                _move = false;

                // A left drag is tracked only if the press began on the car tap zone. The release
                // still reports one final move.
                if (Input.GetMouseButtonDown(0) && UICamera.lastHit.collider == carTapZone.GetComponent<Collider>())
                {
                    finger1_id = 0;
                    finger1_position = Input.mousePosition;


                }
                else if (Input.GetMouseButtonUp(0) && finger1_id != -1)
                {
                    finger1_id = -1;
                    _prevPosition = finger1_position;
                    finger1_position = Input.mousePosition;
                    _move = true;


                }
                else if (Input.GetMouseButton(0) && finger1_id != -1)
                {
                    _prevPosition = finger1_position;
                    finger1_position = Input.mousePosition;
                    _move = true;

                }
            }

            else if (Settings.TvVersion)
            {
                // Reads the left stick axes across all joysticks.
                float x = Joystick.GetAxis(UIAxesList.AxesName.LeftStickHorizontal, Joystick.JoysicId.All, Joystick.JoysticType.All); // right left
                float y = Joystick.GetAxis(UIAxesList.AxesName.LeftStickVertical, Joystick.JoysicId.All, Joystick.JoysticType.All); // up down

                switch (DecalPlacer.editState)
                {
                    case TvOSEditState.Move:
                        _move = true;
                        // In Move mode _move is raised every frame, with _prevPosition at zero and
                        // finger1_position at twice the stick vector.
                        _prevPosition = Vector3.zero;
                        finger1_position = new Vector3(x, y) * 2;
                        break;


                    case TvOSEditState.Rotate:
                        // Pushing the stick along either axis rotates the decal; the sum is
                        // negated and scaled by 1.1.
                        this._rotate = -1.0f * (x + y) * 1.1f;
                        break;

                    case TvOSEditState.Scale:
                        // This is not a ratio: DecalPlacer.Update adds 0.75 times this value to
                        // the scale in Scale mode.
                        _scale = (x + y) * 0.02f;
                        break;

                    case TvOSEditState.Nothing:
                        // A scale of 0 falls below the 0.5 cutoff in DecalPlacer.Update, so
                        // nothing is rescaled.
                        _scale = 0;
                        _prevPosition = Vector3.zero;
                        finger1_position = Vector3.zero;
                        _rotate = 0;
                        break;
                }
            }

            else
            {
                // With one finger down, the previous position restarts at the current one, so a
                // frame without movement reports no drag.
                if (finger1_id != -1 && finger2_id == -1)
                    _prevPosition = finger1_position;

                float currDistance = 0;
                float currRad = 0;

                // Distance and angle between the two fingers are taken before this frame's touches
                // are applied. The scale and rotate below therefore describe change within this
                // frame.
                if (finger1_id != -1 && finger2_id != -1)
                {
                    currDistance = Vector3.Distance(finger1_position, finger2_position);
                    currRad = Mathf.Atan2(finger2_position.y - finger1_position.y, finger2_position.x - finger1_position.x);
                }


                foreach (var record in Input.touches)
                {
                    switch (record.phase)
                    {
                        // The first new touch fills slot 1 and the next fills slot 2; any further
                        // touches are ignored.
                        case TouchPhase.Began:
                            if (finger1_id == -1)
                            {
                                finger1_id = record.fingerId;
                                finger1_position = record.position;
                                _prevPosition = finger1_position;

                            }
                            else if (finger2_id == -1)
                            {
                                finger2_id = record.fingerId;
                                finger2_position = record.position;


                                // Sets the baseline for a finger that lands this frame, so its
                                // arrival does not count as a pinch.
                                currDistance = Vector3.Distance(finger1_position, finger2_position);
                                currRad = Mathf.Atan2(finger2_position.y - finger1_position.y, finger2_position.x - finger1_position.x);
                            }

                            break;


                        case TouchPhase.Canceled:
                        case TouchPhase.Ended:

                            // If the first finger lifts while a second is down, the second moves
                            // into slot 1. _prevPosition is reset to it so the decal does not
                            // jump.
                            if (finger1_id == record.fingerId)
                            {
                                if (finger2_id == -1)
                                {
                                    finger1_id = -1;
                                }
                                else
                                {
                                    finger1_id = finger2_id;
                                    finger1_position = finger2_position;
                                    _prevPosition = finger1_position;
                                    finger2_id = -1;
                                }
                            }
                            else if (finger2_id == record.fingerId)
                            {
                                finger2_id = -1;
                                _prevPosition = finger1_position;
                            }
                            break;

                        case TouchPhase.Stationary:
                        case TouchPhase.Moved:
                            // Stationary touches still update positions, which also refreshes
                            // _prevPosition for slot 1.
                            if (finger1_id == record.fingerId)
                            {
                                _prevPosition = finger1_position;
                                finger1_position = record.position;
                            }

                            if (finger2_id == record.fingerId)
                            {
                                finger2_position = record.position;
                            }

                            break;
                    }
                }

                _move = false;

                if (finger1_id != -1 && finger2_id == -1)
                {
                    _move = true;
                }

                if (finger1_id != -1 && finger2_id != -1)
                {
                    // Scale is the ratio of new to old distance, and rotate is the change of angle
                    // converted to degrees (57.29578 per radian). For example, fingers moving from
                    // 100 to 150 pixels apart give a scale of 1.5.
                    _scale = Vector3.Distance(finger1_position, finger2_position) / currDistance;
                    _rotate = (Mathf.Atan2(finger2_position.y - finger1_position.y, finger2_position.x - finger1_position.x) - currRad) * 57.29578f;
                }
                else
                {
                    // Without two fingers the outputs are neutral, so a single finger only moves
                    // the decal.
                    _scale = 1.0f;
                    _rotate = 0;
                }
            }
		}
	}
}
