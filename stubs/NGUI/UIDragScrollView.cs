// Stand-in for the NGUI toolkit: UIDragScrollView — marks an object whose drags scroll the scroll view above it.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour { }
