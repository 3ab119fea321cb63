/*
 * Exposes an inspector-assigned wheel geometry object through a read-only property.
 */
using UnityEngine;

public class CarWheel : MonoBehaviour {
    [SerializeField]
    private GameObject _geometry;

    public GameObject geometry { get { return _geometry; } }
}
