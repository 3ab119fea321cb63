/*
 * Declares an empty component that adds no behaviour or data.
 */
using UnityEngine;

public class LabelSupport : MonoBehaviour {

}
