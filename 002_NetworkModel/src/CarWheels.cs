/*
 * Drives the per-wheel data that the car's wheel shaders read, instead of animating separate wheel
 * objects. Each physics step, FixedUpdate feeds every wheel's roll angle into a RollAngleFilter.
 * Before each render, OnWillRenderObject extrapolates those angles and builds one matrix per wheel
 * in the static setupScratch array. It then uploads that array, plus spin and anisotropy
 * parameters, to queues of materials that Init sorted by shader name. SetRims and SetColor swap
 * between the stock MaterialSetuper and a hidden custom one when a library rim replaces the stock
 * rim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CarX;
using UnityEngine;
using Component = UnityEngine.Component;
using Vector3 = UnityEngine.Vector3;
using Material = UnityEngine.Material;
using Math = System.Math;


[ExecuteInEditMode]
public class CarWheels : MonoBehaviour, ICopyConstructible<CarWheels>
{
	/// <summary>
	/// Length of detailToNodeName, indexed by Detail.
	/// </summary>
	public const int DetailCount = 7; // see Detail enum declared below
	
	public const int WheelCount = 4; // see Wheel enum declared below

	public static readonly string StockRimId = "Stock";

	public static readonly string[] detailToNodeName = new[] {
		"brake", "support", "tire", "rim_opaque", "rim_transp", "rim_aniso", "rim_garage_labels"};

	public static readonly string[] wheelToNodeName = new[] { "wheel_fl", "wheel_fr", "wheel_rl", "wheel_rr" };
	
	/// <summary>
	/// Indexed by the Wheel enum and sent to the shader as the fourth custom value of each wheel
	/// row.
	/// </summary>
	private static readonly float[] wheelToFlip = new[] { 1f, 0f, 1f, 0f }; // FL, RL wheels have positive X scale, FR, RR are mirrored (scale < 0)

	/// <summary>
	/// Init expects four entries here, each carrying a CARXWheelAccessor, whenever spin materials
	/// exist.
	/// </summary>
	[HideInInspector, SerializeField] private Transform[] _batchTransforms;	// matching content of wheelToNodeName: wheel_fl, fr, rl, rr
	[HideInInspector, SerializeField] private Vector3[] _wheelScales;
	[HideInInspector, SerializeField] private int _wheelsVertexCount;


	private string _rimId = StockRimId; // for in-editor visualisation, can be renamed to e.g. 2580_2
	[SerializeField] private float _wheelSpinSpeedForPreview;
	
	private MaterialSetuper _stockMaterialSetuper;
	private MaterialSetuper _customMaterialSetuper;
	private CarRimsData _stockRimsData;
	private CarRimsData _customRimsData;
	
	/// <summary>
	/// Stays null in edit mode or when no spin material is found, so FixedUpdate then does nothing.
	/// </summary>
	private IWheel[] wheels;
	private float[] deltaAngles = new float[4];
	/// <summary>
	/// One filter per wheel; Init creates them, so FixedUpdate and rendering rely on Init having
	/// run first.
	/// </summary>
	private RollAngleFilter[] rollAngles = new RollAngleFilter[4];
	private float invFixedDeltaTime;

	public string rimId
	{
		get { return _rimId; }
	}

	private Material[] wheelGarageQueue;
	private Material[] wheelSpinQueue;
	private Material[] wheelSpinAnisoQueue;
	private Material[] wheelGarageSkipRotation;

	/// <summary>
	/// In edit mode, Init runs lazily from OnWillRenderObject and SetRims instead.
	/// </summary>
	private void Awake()
	{
		if (Application.isPlaying)
		{
			Init();
		}
	}

	private void FixedUpdate()
	{
		if (wheels != null)
		{
			for (var i = 0; i < WheelCount; ++i)
				rollAngles[i].Push(wheels[i].rollAngle);
		}
	}

	/// <summary>
	/// Writes mtx multiplied by a rotation about the local X axis: only columns 1 and 2 are mixed.
	/// The bottom row is reset to (0,0,0,1); SetCustomData later reuses that row as a free slot for
	/// shader values.
	/// </summary>
	private void ApplyRotationAroundAxisX(ref Matrix4x4 result, Matrix4x4 mtx, float angle)
	{
		var cos = Mathf.Cos(angle);
		var sin = Mathf.Sin(angle);
		result.m00 = mtx.m00;
		result.m01 = mtx.m01 * cos + mtx.m02 * sin;
		result.m02 = -mtx.m01 * sin + mtx.m02 * cos;
		result.m03 = mtx.m03;
		result.m10 = mtx.m10;
		result.m11 = mtx.m11 * cos + mtx.m12 * sin;
		result.m12 = -mtx.m11 * sin + mtx.m12 * cos;
		result.m13 = mtx.m13;
		result.m20 = mtx.m20;
		result.m21 = mtx.m21 * cos + mtx.m22 * sin;
		result.m22 = -mtx.m21 * sin + mtx.m22 * cos;
		result.m23 = mtx.m23;
		result.m30 = 0;
		result.m31 = 0;
		result.m32 = 0;
		result.m33 = 1;
	}

	/// <summary>
	/// Even indices (FL, RL) use the negated angle because the right-side wheels are mirrored. The
	/// angle is the gap between the smoothed render-time angle and the latest fixed-step sample, so
	/// the rotation is 0 when the two agree.
	/// </summary>
	private void InitBatchData()
	{
		ApplyRotationAroundAxisX(ref setupScratch[0], _batchTransforms[0].localToWorldMatrix, -(rollAngles[0].valueUpdate - rollAngles[0].valueFixedUpdate));
		ApplyRotationAroundAxisX(ref setupScratch[1], _batchTransforms[1].localToWorldMatrix, (rollAngles[1].valueUpdate - rollAngles[1].valueFixedUpdate));
		ApplyRotationAroundAxisX(ref setupScratch[2], _batchTransforms[2].localToWorldMatrix, -(rollAngles[2].valueUpdate - rollAngles[2].valueFixedUpdate));
		ApplyRotationAroundAxisX(ref setupScratch[3], _batchTransforms[3].localToWorldMatrix, (rollAngles[3].valueUpdate - rollAngles[3].valueFixedUpdate));
	}
	
	/// <summary>
	/// Same 2D rotation as in ApplyRotationAroundAxisX, applied to one row's Y/Z pair.
	/// </summary>
	private void RotateInplace(ref float x, ref float y, float c, float s)
	{
		float tmpx = x * c + y * s;
		float tmpy = -x * s + y * c;
		x = tmpx;
		y = tmpy;
	}
	
	/// <summary>
	/// Works on setupScratch in place, after InitBatchData has filled it, and undoes the whole
	/// smoothed roll angle so these materials do not turn with the wheel. The sign per wheel
	/// mirrors InitBatchData.
	/// </summary>
	private void InitBatchDataWithPreventedRotations()
	{
		for (var i = 0; i < 4; ++i)
		{
			var rot = -rollAngles[i].valueUpdate;
			if ((i & 1) == 0) // 0 or 2
				rot = -rot;
			float cos = Mathf.Cos(rot), sin = Mathf.Sin(rot);	
			RotateInplace(ref setupScratch[i].m01, ref setupScratch[i].m02, cos, sin);
			RotateInplace(ref setupScratch[i].m11, ref setupScratch[i].m12, cos, sin);
			RotateInplace(ref setupScratch[i].m21, ref setupScratch[i].m22, cos, sin);
		}
	}
	
	
	private void InitDeltaAngles()
	{
		for (int i = 0; i < 4; ++i)
		{
			// With Time.timeScale at 0, every deltaAngle is 0 and the spin shaders get their
			// lowest band.
			float angularVelocityNormalized = wheels[i].w * 1.8907608f;
			deltaAngles[i] = angularVelocityNormalized * Time.timeScale;
		}
	}

	/// <summary>
	/// Every material in the array receives the same shared four-matrix array.
	/// </summary>
	private static void SetBatchData(Material[] materials)
	{
		foreach (var material in materials)
			material.SetMatrixArray(propertyIDBatchData, setupScratch);
	}

	private static void SetBatchData2(Material[] materials)
	{
		foreach (var material in materials)
			material.SetMatrix(propertyID, setupScratchMatrix);
	}
	
	/// <summary>
	/// Overwrites the bottom row that ApplyRotationAroundAxisX reset, so it must run after
	/// InitBatchData.
	/// </summary>
	private static void SetCustomData(int wheelIndex, float val0, float val1 = 0, float val2 = 0, float val3 = 0)
	{
		setupScratch[wheelIndex].m30 = val0;
		setupScratch[wheelIndex].m31 = val1;
		setupScratch[wheelIndex].m32 = val2;
		setupScratch[wheelIndex].m33 = val3;
	}

	/// <summary>
	/// Packs each wheel into one row of the single BatchMatrix; any index other than 0 to 2 lands
	/// in row 3.
	/// </summary>
	private static void SetCustomData2(int wheelIndex, float val0, float val1 = 0, float val2 = 0, float val3 = 0)
	{
		if (wheelIndex == 0)
		{
			setupScratchMatrix.m00 = val0;
			setupScratchMatrix.m01 = val1;
			setupScratchMatrix.m02 = val2;
			setupScratchMatrix.m03 = val3;
		}
		else if (wheelIndex == 1)
		{
			setupScratchMatrix.m10 = val0;
			setupScratchMatrix.m11 = val1;
			setupScratchMatrix.m12 = val2;
			setupScratchMatrix.m13 = val3;
		}
		else if (wheelIndex == 2)
		{
			setupScratchMatrix.m20 = val0;
			setupScratchMatrix.m21 = val1;
			setupScratchMatrix.m22 = val2;
			setupScratchMatrix.m23 = val3;
		}
		else
		{
			setupScratchMatrix.m30 = val0;
			setupScratchMatrix.m31 = val1;
			setupScratchMatrix.m32 = val2;
			setupScratchMatrix.m33 = val3;
		}
	}
	
	/// <summary>
	/// Maps speed into bands 40 wide: the first two values pick the band and the third is the
	/// fraction within it. For example, 60 gives (0.5, 0, 0.5). Speeds from 120 up clamp to (0,
	/// 0.5, 1), and negative speeds stay in the first band with a negative fraction.
	/// </summary>
	private void ApplyWheelSpinData(int wheelIndex)
	{
		var spinSpeed = deltaAngles[wheelIndex];
		if (spinSpeed < 40)
			SetCustomData(wheelIndex, 0, 0, spinSpeed * (1 / 40f), wheelToFlip[wheelIndex]);
		else if (spinSpeed < 80)
			SetCustomData(wheelIndex, .5f, 0, spinSpeed * (1 / 40f) - 1f, wheelToFlip[wheelIndex]);
		else if (spinSpeed < 120)
			SetCustomData(wheelIndex, 0, .5f, spinSpeed * (1 / 40f) - 2f, wheelToFlip[wheelIndex]);
		else
			SetCustomData(wheelIndex, 0, .5f, 1, wheelToFlip[wheelIndex]);
	}

	private void ApplyWheelAnisotropyData(int wheelIndex, Vector3 cameraRight)
	{
		float spinSpeed = deltaAngles[wheelIndex];
		float angle = 0;
		if (Application.isPlaying)
			angle = rollAngles[wheelIndex].valueUpdate;
		if ((wheelIndex & 1) == 0)
			angle = -angle;
		// Dot product of the camera's right vector with the wheel's world X column (including
		// scale).
		float cosDir = cameraRight.x * setupScratch[wheelIndex].m00 + cameraRight.y * setupScratch[wheelIndex].m10 + cameraRight.z * setupScratch[wheelIndex].m20;

		angle += cosDir;
		var cos = Mathf.Cos(angle);
		var sin = Mathf.Sin(angle);
		// For example, speed 30 with cosDir 0 gives 0.5, and cosDir 1 halves that to 0.25.
		var sine = Mathf.Clamp01(spinSpeed * (1 / 60f)) * (1f - 0.5f * Mathf.Abs(cosDir));
		SetCustomData2(wheelIndex, cos, sin, 0.5f - 0.5f * cos, sine);
	}

	/// <summary>
	/// The custom setuper's GameObject is created with DontSave, so it is destroyed here with this
	/// component.
	/// </summary>
	private void OnDestroy()
	{
		if (_stockRimsData != null)
		{
			_stockRimsData.CleanUp();
		}
		
		if (_customRimsData != null)
		{
			_customRimsData.CleanUp();
		}
		
		if (_customMaterialSetuper != null)
		{
			DestroyImmediate(_customMaterialSetuper.gameObject);
		}
	}

	private void OnWillRenderObject()
	{
		if (!Application.isPlaying)
		{
			Init();
		}
		
		if (Application.isPlaying)
		{
			// Fraction of a fixed step that has passed since the last physics update; it drives
			// the filters' linear extrapolation.
			float extrapolationCoef = (Time.time - Time.fixedTime) * invFixedDeltaTime;
			for (int i = 0; i < 4; ++i) 
				rollAngles[i].Extrapolate(extrapolationCoef);
		}
		
		// Garage materials are uploaded before any custom data is written, so their bottom rows
		// are still (0,0,0,1).
		InitBatchData();
		SetBatchData(wheelGarageQueue);

		if (wheelSpinQueue.Length > 0 || wheelSpinAnisoQueue.Length > 0)
		{
			InitDeltaAngles();
			for (int i = 0; i < 4; ++i)
				ApplyWheelSpinData(i);
		}

		// Uploaded only after ApplyWheelSpinData has filled row 3 for all four wheels.
		if (wheelSpinQueue.Length > 0)
			SetBatchData(wheelSpinQueue);

		if (wheelSpinAnisoQueue.Length > 0)
		{
			// Reads Camera.current, which is set while the object is being rendered for a camera.
			var cameraRight = Camera.current.transform.right;
			for (int i = 0; i < 4; ++i)
				ApplyWheelAnisotropyData(i, cameraRight);
			SetBatchData(wheelSpinAnisoQueue);
			SetBatchData2(wheelSpinAnisoQueue);
		}

		// Runs last because it rotates setupScratch in place, which would corrupt data for the
		// queues uploaded above.
		if (wheelGarageSkipRotation.Length > 0)
		{
			InitBatchDataWithPreventedRotations();
			SetBatchData(wheelGarageSkipRotation);
		}
	}

	/// <summary>
	/// Rebuilds the material queues on every call, which matters in edit mode where it runs every
	/// render. The custom setuper is created only once.
	/// </summary>
	private void Init()
	{
		var meshRenderer = GetComponent<MeshRenderer>();
		var materials = meshRenderer.sharedMaterials;
		var isCarX = gameObject.GetRoot().GetComponent<CARXCar>() != null;

		var garageMaterials = new List<Material>();
		var spinMaterials = new List<Material>();
		var spinAnisoMaterials = new List<Material>();
		var garageMaterialsSkipRotation = new List<Material>();

		foreach (var material in materials)
		{
			var path = material.shader.name;
			if (path.Contains("Wheel_garage"))
			{
				// Support materials go to the skip-rotation queue only on a car whose root has a
				// CARXCar, so they do not spin.
				if (isCarX && material.name.Contains(detailToNodeName[(int) Detail.Support]))
					garageMaterialsSkipRotation.Add(material);
				else
					garageMaterials.Add(material);
			}
			else if (path.Contains("Wheel_spin_opaque"))
				spinMaterials.Add(material);
			else if (path.Contains("Wheel_spin_transp"))
				spinAnisoMaterials.Add(material);
		}

		wheelGarageQueue = garageMaterials.ToArray();
		wheelSpinQueue = spinMaterials.ToArray();
		wheelSpinAnisoQueue = spinAnisoMaterials.ToArray();
		wheelGarageSkipRotation = garageMaterialsSkipRotation.ToArray();

		if ((wheelSpinQueue.Length > 0 || wheelSpinAnisoQueue.Length > 0) && _batchTransforms != null)
		{
			wheels = new IWheel[4];
			for (int i = 0; i < _batchTransforms.Length; ++i)
			{
				var wheelAccessor = _batchTransforms[i].GetComponent<CARXWheelAccessor>();
				wheels[i] = wheelAccessor.wheel;
			}
		}

		// The shader property IDs are static and resolved once for all instances, with -1 as the
		// unset marker.
		if (propertyIDBatchData == -1)
		{
			propertyIDBatchData = Shader.PropertyToID("BatchData");
			propertyID = Shader.PropertyToID("BatchMatrix");
		}

		for (int i = 0; i < WheelCount; ++i)
			rollAngles[i] = new RollAngleFilter(wheels != null && wheels[i] != null ? wheels[i].rollAngle : 0);

		invFixedDeltaTime = 1f / Time.fixedDeltaTime;
		
		var stockTransform = transform.Find(detailToNodeName[(int) Detail.RimOpaque]);
		if (stockTransform == null)
		{
			// Garage style wheels
			stockTransform = transform.Find(detailToNodeName[(int) Detail.RimTransp]);
		}
		
		// Expects either a rim_opaque or a rim_transp child carrying a MaterialSetuper.
		_stockMaterialSetuper = stockTransform.GetComponent<MaterialSetuper>();
		
		if (_customMaterialSetuper == null)
		{
			var setuperGameObject = new GameObject("Custom material setuper");
			setuperGameObject.hideFlags = HideFlags.DontSave;
			
			_customMaterialSetuper = setuperGameObject.AddComponent<MaterialSetuper>();
			// The custom setuper targets the same material as the stock one, so only one of them
			// is kept enabled at a time.
			_customMaterialSetuper.SetTargetMaterial(_stockMaterialSetuper.TargetMaterial);
			_customMaterialSetuper.enabled = false;
		}
	}

	public void SetRims(string rimId, bool preserveStock = true) // for in-editor visualisation, e.g. "2580_2"
	{
		if (!Application.isPlaying)
		{
			Init();
		}
		
		// Repeated calls with the current id return early, but in edit mode only after Init has
		// run.
		if (rimId == _rimId)
		{
			return;
		}
		
		if (_customRimsData != null)
		{
			_customRimsData.CleanUp();
			_customRimsData = null;	
		}
		
		if (rimId == StockRimId)
		{
			_customMaterialSetuper.enabled = false;
			_stockMaterialSetuper.enabled = true;
			_stockMaterialSetuper.ApplyAll();
			
			if (_stockRimsData != null)
			{
				_stockRimsData.ApplyRimsData(gameObject, _wheelsVertexCount, null);
			}
		}
		else
		{
			// The stock rim geometry is captured only once, before the first custom rim is
			// applied, so that switching back to Stock can restore it.
			if (_stockRimsData == null && preserveStock)
			{
				_stockRimsData = CarRimsData.ExtractStockRimsData(gameObject, _wheelsVertexCount);
			}
			
			var isCarX = gameObject.GetRoot().GetComponent<CARXCar>() != null;
			_customRimsData = CarRimsLibrary.instance.Load(rimId, isCarX);
			
			// The setupers are swapped only when the library returns data.
			if (_customRimsData != null)
			{
				_customRimsData.ApplyRimsData(gameObject, _wheelsVertexCount, _wheelScales);
				_customMaterialSetuper.enabled = true;
				_customMaterialSetuper.Asset = _customRimsData.materialSettingsAsset;
				_customMaterialSetuper.ApplyAll();
				_stockMaterialSetuper.enabled = false;
			}
		}
		
		_rimId = rimId;
	}

	public void SetColor(Color color)
	{
		// Follows the current rim: stock colours go to the stock setuper, all others to the custom
		// one.
		var settuper = rimId == StockRimId ? _stockMaterialSetuper : _customMaterialSetuper;
		if (settuper != null)
		{
			settuper.color = color;
			settuper.ApplyColor();
		}
	}

	/// <summary>
	/// The transforms are found again under this object's root by name part, not taken from the
	/// source. The wheel scale array is shared by reference.
	/// </summary>
	public void CopyFrom(CarWheels source)
	{
		var root = gameObject.GetRoot();
		
		_batchTransforms = new Transform[wheelToNodeName.Length];
		
		for (int i = 0; i < wheelToNodeName.Length; i++)
		{
			_batchTransforms[i] = root.GetFirstChildByNamePart(wheelToNodeName[i]).transform;
		}
		
		_wheelScales = source._wheelScales;
		_wheelsVertexCount = source._wheelsVertexCount;
	}

	/// <summary>
	/// Smooths the physics roll angle and extrapolates it to render time. It keeps the last five
	/// fixed-step samples in the same angle range, so the averaging does not jump when the angle
	/// wraps.
	/// </summary>
	private class RollAngleFilter
	{
		private const int Size = 4; // values in the fixed update buffer used for averaging
		private const float Weight = 0.25f; // 1f / Size
		private const float UpperLimit = 20f * Mathf.PI;

		private float _valueUpdate;
		private float[] _valuesFixedUpdate = new float[Size + 1];

		public RollAngleFilter(float initialValue)
		{
			for (int i = 0; i < _valuesFixedUpdate.Length; i++)
			{
				_valuesFixedUpdate[i] = initialValue;
			}

			_valueUpdate = initialValue;
		}

		public void Push(float valueFixedUpdate)
		{
			for (int i = 0; i < Size; ++i)
			{
				_valuesFixedUpdate[i] = _valuesFixedUpdate[i + 1];
			}

			_valuesFixedUpdate[Size] = valueFixedUpdate;

			// Compares the new sample with the previous newest one, which is now at index 3 after
			// the shift. For example, 62.5 followed by 0.3 gives a diff of -62.2, below -10π. The
			// older samples then drop by 20π, so 62.5 becomes about -0.33.
			var diff = _valuesFixedUpdate[Size] - _valuesFixedUpdate[3];
			
			if (diff > 0.5f * UpperLimit)
			{
				for (int i = 0; i < Size; ++i)
				{
					_valuesFixedUpdate[i] += UpperLimit;
				}
			}
			else if (diff < -0.5f * UpperLimit)
			{
				for (int i = 0; i < Size; ++i)
				{
					_valuesFixedUpdate[i] -= UpperLimit;
				}
			}
		}

		public void Extrapolate(float t)
		{
			_valueUpdate = 0f;

			for (int i = 0; i < Size; ++i)
			{
				_valueUpdate += _valuesFixedUpdate[i];
			}

			// Mean of the four older samples plus the average step per interval times t. For
			// example, samples 0,1,2,3,4 with t 0.5 give 0.25 * (6 + 4 * 0.5) = 2.
			_valueUpdate = Weight * (_valueUpdate + (_valuesFixedUpdate[Size] - _valuesFixedUpdate[0]) * t);
		}

		public float valueFixedUpdate => _valuesFixedUpdate[Size];

		public float valueUpdate => _valueUpdate;
	}

	public enum Detail
	{
		Brake = 0,
		Support = 1,
		Tire = 2,
		RimOpaque = 3,
		RimTransp = 4,
		RimAniso = 5,
		BrandLabel = 6
	}

	public enum Wheel
	{
		FrontLeft = 0,
		FrontRight = 1,
		RearLeft = 2,
		RearRight = 3
	}
	
	private static int propertyIDBatchData = -1;
	/// <summary>
	/// Shared by all instances and refilled on every render call, so its contents hold only for the
	/// duration of one OnWillRenderObject.
	/// </summary>
	private static Matrix4x4[] setupScratch = new Matrix4x4[4];
	private static int propertyID;
	private static Matrix4x4 setupScratchMatrix = new Matrix4x4();
}
