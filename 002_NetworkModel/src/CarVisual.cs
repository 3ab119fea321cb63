/*
 * Links the car's paint, windows, wheels and velocity mask components and applies visual settings
 * to them. The settings live on the paint component. Presets and wheel changes write ids into them
 * and then call ApplySettings, which validates the paint, applies the window settings and sets the
 * rim and wheel color. In play mode this runs once at Start.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("CarVisual/CarVisual")]
public class CarVisual : MonoBehaviour, ICopyConstructible<CarVisual>
{
	[SerializeField]
	private CarPaint         _carPaint;
	[SerializeField]
	private CarWindows       _carWindows;
	[SerializeField]
	private CarWheels        _carWheels;
	[SerializeField]
	private CarVelocityMask  _carVelocityMask;

	public CarPaint carPaint
	{
		get
		{
			return _carPaint;
		}
	}

	public CarWindows carWindows
	{
		get
		{
			return _carWindows;
		}
	}

	public CarWheels carWheels
	{
		get
		{
			return _carWheels;
		}
	}

	public CarVelocityMask carVelocityMask
	{
		get
		{
			return _carVelocityMask;
		}
	}

	public CarVisualSettings settings
	{
		get
		{
			return _carPaint.Settings;
		}

		set
		{
			_carPaint.Settings = value;
		}
	}

	/// <summary>
	/// Unknown preset ids are ignored, and each id is assigned only when it differs from the
	/// current one.
	/// </summary>
	public void ApplyPreset(int id)
	{
		CarVisualPreset preset = settings.Presets.Find(p => p.Id == id);

		if (preset != null)
		{
			if (settings.PaintId != preset.PaintId)
			{
				settings.PaintId = preset.PaintId;
			}

			if (settings.WheelPaintId != preset.WheelPaintId)
			{
				settings.WheelPaintId = preset.WheelPaintId;
			}

			if (settings.DecalsId != preset.DecalSetId)
			{
				settings.DecalsId = preset.DecalSetId;
			}

			ApplySettings();
		}
	}

	public void ApplyCustomWheels()
	{
		if (settings.WheelPaintId != Settings.customPresetId)
		{
			settings.WheelPaintId = Settings.customPresetId;

			ApplySettings();
		}
	}

	public void ApplySettings()
	{
		// The fixed flag value 31u is passed unchanged to the paint component's validation.
		_carPaint.Validate(31u);
		_carWindows.ApplySettings();

		Validate();
	}

	void Start()
	{
		if (Application.isPlaying)
		{
			ApplySettings();
		}
	}

    public void Validate()
    {
        carWheels.SetRims(settings.WheelPaint.RimId,true);
        carWheels.SetColor(settings.WheelPaint.Color);
    }

	/// <summary>
	/// Fills in only missing references from child components, and takes the source settings only
	/// when none are set, so a car that is already set up keeps its own.
	/// </summary>
	public void CopyFrom(CarVisual source)
	{
		if (_carPaint == null)
		{
			_carPaint = GetComponentInChildren<CarPaint>();
		}
		
		if (_carWindows == null)
		{
			_carWindows = GetComponentInChildren<CarWindows>();
		}

		if (_carWheels == null)
		{
			_carWheels = GetComponentInChildren<CarWheels>();
		}

		if (_carVelocityMask == null)
		{
			_carVelocityMask = GetComponentInChildren<CarVelocityMask>();
		}

		if (settings == null)
		{
			settings = source.settings;
		}
	}
}
