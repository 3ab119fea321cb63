using UnityEngine;

public partial class DecalPlacer
{
    private partial class InputWrapper
    {
        /// <summary>Whether the decal is being dragged this frame, with the drag's previous and current screen points.</summary>
        public bool Move(out Vector2 prevPosition, out Vector2 currPosition)
        {
            prevPosition = _prevPosition;
            currPosition = finger1_position;
            return _move;
        }
    }
}
