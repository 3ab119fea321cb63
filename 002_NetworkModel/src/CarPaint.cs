using System;
using System.Collections.Generic;
using UnityEngine;
using dr3d.model;

/// <summary>
/// Paints a car body from its CarVisualSettings: the selected paint's shading (ClearCoatLibrary), the
/// baked paint map (CarStaticPaintMap) and the decals of each side projected through the side's plane.
/// </summary>
[ExecuteInEditMode]
public class CarPaint : MonoBehaviour
{
    /// <summary>Validate mask bits; 31 redoes everything.</summary>
    public const uint ValidatePaint = 1u;
    public const uint ValidatePaintMap = 2u;
    public const uint ValidateDecals = 4u;
    public const uint ValidateReflection = 8u;
    public const uint ValidateDecalSelection = 16u;

    /// <summary>A side's decal plane in the body's local space: 0..1 along each axis covers the side.</summary>
    [Serializable]
    public class PlaneDesc
    {
        public Vector3 origin;
        public Vector3 axisX = Vector3.forward;
        public Vector3 axisY = Vector3.up;
    }

    [SerializeField] private CarVisualSettings _settings;
    [SerializeField] private PlaneDesc[] _planes = new PlaneDesc[3];
    [SerializeField] private Vector2 _decalSizeInMeters = Vector2.one;
    [SerializeField] private Material _material;
    [SerializeField] private CarStaticPaintMap _staticPaintMap;
    [SerializeField] private Mesh _fillMesh;

    private ClearCoatSetupData _setupData;
    private RenderTexture _paintMap;
    private readonly List<Matrix4x4>[] _decalMatrices = { new List<Matrix4x4>(), new List<Matrix4x4>(), new List<Matrix4x4>() };
    private bool _decalsEdit;
    private int _editLayer = -1;
    private int _editIndex = -1;

    private void Awake()
    {
        // Each car paints from its own copy: the prefab's settings are the one asset every car of the model shares.
        if (_settings != null && Application.isPlaying)
            _settings = Instantiate(_settings);
    }

    public CarVisualSettings Settings
    {
        get { return _settings; }
        set { _settings = value; }
    }

    /// <summary>
    /// The side's plane in world space, following the body's current transform; null when the side has none.
    /// </summary>
    public ProjectionPlane GetProjectionPlane(DecalView view)
    {
        int i = (int)view;
        if (_planes == null || i < 0 || i >= _planes.Length || _planes[i] == null)
            return null;
        PlaneDesc p = _planes[i];
        Matrix4x4 m = transform.localToWorldMatrix;
        return new ProjectionPlane(m.MultiplyPoint(p.origin), m.MultiplyVector(p.axisX), m.MultiplyVector(p.axisY));
    }

    /// <summary>Redoes the parts named by mask (see the Validate constants) from the current settings.</summary>
    public void Validate(uint mask)
    {
        if (_settings == null)
            return;

        CarPaintDesc paint = _settings.Paint;
        if ((mask & ValidatePaint) != 0 || _setupData == null)
        {
            _setupData = ClearCoatLibrary.instance != null
                ? ClearCoatLibrary.instance.CreateSetupData(paint.clearCoatType, paint.palette)
                : null;
            if (_material != null && _setupData != null)
            {
                _material.SetVector("_FresnelConstants", _setupData.fresnelConstants);
                _material.SetFloat("_Shininess1", _setupData.shininess1);
                _material.SetColor("_SpecularColor1", _setupData.specularColor1);
                _material.SetFloat("_Shininess2", _setupData.shininess2);
                _material.SetColor("_SpecularColor2", _setupData.specularColor2[0]);
                _material.SetColor("_Color", _setupData.diffuseColor[0]);
            }
        }

        if ((mask & ValidateDecals) != 0)
            UpdateDecals();

        if ((mask & ValidatePaintMap) != 0 && _staticPaintMap != null && _fillMesh != null && _setupData != null)
        {
            if (_paintMap == null)
                _paintMap = new RenderTexture(QualityManager.paintMapSize, QualityManager.paintMapSize, 0, RenderTextureFormat.ARGB32);
            _staticPaintMap.Settings = _settings;
            _staticPaintMap.applyForAllParts(_paintMap, new[]
            {
                new CarStaticPaintMap.SetupData { material = _material, data = _setupData, fillMesh = _fillMesh }
            });
            if (_material != null)
                _material.SetTexture("_PaintMap", _paintMap);
        }

        if ((mask & ValidateReflection) != 0 && _material != null && _setupData != null && LocationRenderSettings.instance != null)
            _material.SetTexture("_Emap", LocationRenderSettings.instance.ReflectionMapCube[(int)_setupData.reflectionType]);

        if ((mask & ValidateDecalSelection) != 0 && _material != null)
        {
            bool selected = _decalsEdit && _editLayer >= 0 && _editIndex < _decalMatrices[_editLayer].Count && _editIndex >= 0;
            _material.SetMatrix("_SelectedDecal", selected ? _decalMatrices[_editLayer][_editIndex] : new Matrix4x4());
        }
    }

    /// <summary>
    /// World-to-decal matrix of every decal of the selected set, per side. A flipped decal mirrors its x axis.
    /// </summary>
    private void UpdateDecals()
    {
        CarDecalLayers set = _settings.DecalSet;
        for (int view = CarDecalLayers.LEFT; view <= CarDecalLayers.RIGHT; view++)
        {
            List<Matrix4x4> matrices = _decalMatrices[view];
            matrices.Clear();
            ProjectionPlane plane = GetProjectionPlane((DecalView)view);
            if (set == null || plane == null)
                continue;
            foreach (CarDecalDesc d in set.GetLayersForView(view))
            {
                Vector2 size = _decalSizeInMeters * d.scale;
                if (d.flipped)
                    size.x = -size.x;
                matrices.Add(plane.worldToDecal(new Vector2(d.x, d.y), size, d.angle));
            }
        }
    }

    public void BeginDecalsEdit()
    {
        _decalsEdit = true;
        Validate(ValidateDecals | ValidateDecalSelection);
    }

    public void EndDecalsEdit()
    {
        _decalsEdit = false;
        _editLayer = _editIndex = -1;
        Validate(31u);
    }

    /// <summary>Marks decal index of a side as the one being edited (view numbering of CarDecalLayers).</summary>
    public void SelectDecalToEdit(int layer, int index)
    {
        if (layer < CarDecalLayers.LEFT || layer > CarDecalLayers.RIGHT)
            return;
        _editLayer = layer;
        _editIndex = index;
        Validate(ValidateDecals | ValidateDecalSelection);
    }

    /// <summary>Builds shading, paint map and decals ahead of the first frame the car is shown.</summary>
    public void WarmupGeometry()
    {
        Validate(ValidatePaint | ValidatePaintMap | ValidateDecals);
    }

    private void OnDestroy()
    {
        if (_paintMap != null)
            DestroyImmediate(_paintMap);
    }
}
