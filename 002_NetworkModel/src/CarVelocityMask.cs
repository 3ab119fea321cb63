/*
 * Passes the world matrices of the car body and its four wheels to the renderer's shared material,
 * as the "BatchData" matrix array, just before each render of the object. CopyFrom finds the five
 * transforms by name and they are serialized.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CarVelocityMask : MonoBehaviour, ICopyConstructible<CarVelocityMask>
{
	public const int DetailCount = 5;

	[SerializeField][HideInInspector] private Transform[] _batchTransforms = null;

	/// <summary>
	/// The property id is looked up once and shared by all instances: Awake does it in play mode
	/// and OnWillRenderObject does it in the editor.
	/// </summary>
	static int propertyID = -1;

	/// <summary>
	/// Shared scratch array that is filled and handed to the material in a single call.
	/// </summary>
	static Matrix4x4[] setupScratch = new Matrix4x4[5];

	private Material material;

	void Awake()
	{
		enabled = true;

		if ((GetComponent<MeshRenderer>() != null))
		{
			material = GetComponent<MeshRenderer>().sharedMaterial;
		}

		if (Application.isPlaying)
		{
			Init();
		}
	}

	private void Init()
	{
		if (propertyID == -1)
		{
			propertyID = Shader.PropertyToID("BatchData");
		}
	}

	void OnWillRenderObject()
	{
		if (!Application.isPlaying)
		{
			Init();
		}

		setupScratch[0] = _batchTransforms[0].localToWorldMatrix;
		setupScratch[1] = _batchTransforms[1].localToWorldMatrix; 
		setupScratch[2] = _batchTransforms[2].localToWorldMatrix;
		setupScratch[3] = _batchTransforms[3].localToWorldMatrix;
		setupScratch[4] = _batchTransforms[4].localToWorldMatrix;

		material.SetMatrixArray(propertyID, setupScratch);
	}

	public void CopyFrom(CarVelocityMask source)
	{
		GameObject root = gameObject.GetRoot();

		_batchTransforms = new Transform[5];

		// Slot 0 holds the body and slots 1 to 4 hold the wheels, in CarWheels.wheelToNodeName
		// order. The source component is not read.
		_batchTransforms[0] = root.GetFirstChildByName("carbody", false).transform;

		for (int i = 0; i < 4; ++i)
		{
			_batchTransforms[1 + i] = root.GetFirstChildByNamePart(CarWheels.wheelToNodeName[i]).transform;
		}
	}
}
