/*
 * A lazily created singleton that holds one ClearCoatDesc per ClearCoatType and converts them to
 * ClearCoatSetupData. A custom factory, if set, takes precedence; otherwise the asset is loaded
 * from resources only while playing, so in edit mode without a factory the instance is null.
 * Specular and diffuse colours are derived from each primary colour according to the coat type.
 */
using UnityEngine;


public class ClearCoatLibrary : ScriptableObject
{
    [SerializeField]
    private ClearCoatDesc[] _data;

    private static InstanceFactory _instanceFactory;
    private static ClearCoatLibrary _instance;

    public static void SetCustomInstanceFactory(InstanceFactory factory)
    {
        // This takes effect only before the first access to instance, because a cached instance is
        // returned as it is.
        _instanceFactory = factory;
    }
    
    public static ClearCoatLibrary instance
    {
        get
        {
            if (_instance == null)
            {
                if (_instanceFactory != null)
                {
                    _instance = _instanceFactory.Create();
                }
                else if (Application.isPlaying)
                {
                    _instance = ResourcesLoader.Load<ClearCoatLibrary>("ClearCoatLibrary");
                }
            }

            return _instance;
        }
    }

    public static ClearCoatSetupData CreateSetupData(ClearCoatDesc descData)
    {
        // Copies the desc as it is, with single-element colour arrays. The fresnel vector leaves z
        // and w at 0. For example, amplifier 2, reflection 1 and fresnel 0.25 give (0.5, 1.5).
        var setupData = new ClearCoatSetupData
        {
            fresnelConstants = new Vector4(
                descData.reflectionAmplifier * descData.reflectionFactor * descData.fresnelFactor,
                descData.reflectionAmplifier * descData.reflectionFactor * (1 - descData.fresnelFactor)),
            
            reflectionType = descData.reflectionType,
            
            shininess1 = descData.shininess1,
            specularColor1 = descData.specularColor1,
            
            shininess2 = descData.shininess2,
            specularColor2 = new[] { descData.specularColor2 },
            
            diffuseColor = new[] { descData.diffuseColor },
            
            diffuseMap = descData.diffuseMap,
            specularMap = descData.specularMap,
            diffSpecTileCount = descData.diffSpecMapTileCount
        };

        return setupData;
    }

    public ClearCoatSetupData CreateSetupData(ClearCoatType clearCoatType, Color[] primaryColor)
    {
        // _data is indexed by the enum's integer value, so its order must match ClearCoatType.
        var descData = _data[(int)clearCoatType];
        
        var setupData = new ClearCoatSetupData();
        
        setupData.fresnelConstants = new Vector4(
            descData.reflectionAmplifier * descData.reflectionFactor * descData.fresnelFactor,
            descData.reflectionAmplifier * descData.reflectionFactor * (1 - descData.fresnelFactor));
        setupData.reflectionType = descData.reflectionType;
        
        setupData.shininess1 = descData.shininess1;
        setupData.specularColor1 = descData.specularColor1;
        
        setupData.shininess2 = descData.shininess2;
        setupData.specularColor2 = new Color[primaryColor.Length];

        setupData.diffuseColor = new Color[primaryColor.Length];
        
        // Builds one specular and one diffuse colour per primary colour, so an empty input yields
        // empty arrays.
        for (int i = 0; i < primaryColor.Length; ++i)
        {
            setupData.specularColor2[i] = GetSpecularColor2(clearCoatType, primaryColor[i]);
            setupData.diffuseColor[i] = GetDiffuseColor(clearCoatType, primaryColor[i]);
        }

        setupData.diffuseMap = descData.diffuseMap;
        setupData.specularMap = descData.specularMap;
        setupData.diffSpecTileCount = descData.diffSpecMapTileCount;
        
        return setupData;
    }

    private Color GetSpecularColor2(ClearCoatType clearCoatType, Color primaryColor)
    {
        var descData = _data[(int)clearCoatType];

        switch (clearCoatType)
        {
            case ClearCoatType.MATTE:
            case ClearCoatType.NORMAL:
                return descData.specularColor2;

            case ClearCoatType.METALLIC:
                // Metallic shifts the hue by a sixth and wraps it, so a hue of 0.9 becomes about
                // 0.067.
                var hsb = new HSBColor(primaryColor);
                hsb.h += (1 / 6f);
                if (hsb.h >= 1) hsb.h -= 1;
                return hsb.ToColor();
        }

        return primaryColor;
    }

    private Color GetDiffuseColor(ClearCoatType clearCoatType, Color primaryColor)
    {
        switch (clearCoatType)
        {
            case ClearCoatType.PEARL:
                // Colour times a float scales all four channels, including alpha.
                return primaryColor * 0.1f;
        }

        return primaryColor;
    }

    private void OnEnable()
    {
        // A new asset gets one default desc per enum value.
        if (_data == null)
        {
            _data = new ClearCoatDesc[ClearCoatTypeHelper.Count];
            
            for (int i = 0; i < _data.Length; i++)
            {
                _data[i] = CreateInstance<ClearCoatDesc>();
            }
        }
    }

    public interface InstanceFactory
    {
        ClearCoatLibrary Create();
    }
}
