/*
 * Holds an inspector-assigned rim geometry object and its icon texture, both read-only.
 */
using UnityEngine;

public class CarRim : MonoBehaviour {
    [SerializeField]
    private GameObject _geometry;
    [SerializeField]
    private Texture2D _icon;

    public GameObject geometry { get { return _geometry; } }
    public Texture2D icon { get { return _icon; } }
}
