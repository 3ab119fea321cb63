/*
 * Shows a current car's stats against a candidate car's as bars with up or down markers. The
 * carDesc and newCarDesc setters cache each car's description and peak dyno value in two CarDescr
 * structs. Repaint feeds pairs of power, weight, grip and shift-time values to BarData.Setup,
 * which scales the bar and marks the difference. The setters do not repaint on their own:
 * SetupCarParams sets both cars and then repaints, and OnEnable repaints from whatever is cached.
 * The nitro bars are filled separately by SetupNitroTorque and SetupNitroDuration.
 */
using UnityEngine;

using CarX;


public class CarParamsView : MonoBehaviour {
	[System.Serializable]
	public class BarData {
		public UISprite bar;
		public UILabel label;
		public string format;

		public UISprite upBar;
		public UISprite downBar;
		public float barStep;
		public UISprite upIcon;
		public UILabel upLabel;
		public UISprite downIcon;
		public UILabel downLabel;
		public float min = 0f;
		public float max;

		/// <summary>
		/// Differences no larger than a thousandth of the min..max range count as equal. For
		/// example, min 0 and max 500 give 0.5, so a change of 0.4 shows no marker.
		/// </summary>
		private float minDiff {
			get { return (max - min) / 1000f; }
		}

		/// <summary>
		/// The bar width is val / max clamped to 0..1, so val 300 with max 500 gives 0.6. The
		/// difference is unsigned, so only comparing nextVal with val picks the up or down marker,
		/// and both labels show the unsigned difference.
		/// </summary>
		public void Setup(float val, float nextVal) {
			float scale = Mathf.Clamp01(val / max);
			if (bar) {
				bar.transform.localScale = new Vector3(scale, 1f, 1f);
			}
			if (label) {
				label.text = string.Format(format, val);
			}
			float diff = Mathf.Abs(nextVal - val);
			bool showDiff = diff > minDiff;
			if (upBar) {
				upBar.enabled = showDiff && nextVal > val;
				// The up bar can grow to three times its width and the down bar to twice. For
				// example, diff 20 with barStep 0.05 gives 1, so both bars are drawn at scale 2.
				float scale2 = Mathf.Clamp(diff * barStep, -2f, 2f);
				upBar.transform.localScale = new Vector3(1f + scale2, 1f, 1f);
			}
			if (downBar) {
				downBar.enabled = showDiff && nextVal < val;
				float scale2 = Mathf.Clamp(diff * barStep, -1f, 1f);
				downBar.transform.localScale = new Vector3(1f + scale2, 1f, 1f);
			}
			if (upIcon) {
				upIcon.enabled = showDiff && nextVal > val;
			}
			if (upLabel) {
				upLabel.enabled = upIcon.enabled;
				upLabel.text = string.Format(format, diff);
			}
			if (downIcon) {
				downIcon.enabled = showDiff && nextVal < val;
			}
			if (downLabel) {
				downLabel.enabled = downIcon.enabled;
				downLabel.text = string.Format(format, diff);
			}
		}

		[System.Serializable]
		public enum BarDirection {
			Normal,
			Inverse,
		}
	}

	public BarData powerBar;
	public BarData weightBar;
	public BarData gripBar;
	public BarData shiftTimeBar;

	public BarData nitroBarTorque;
	public BarData nitroBarDuration;

	private struct CarDescr {
		internal CarDesc carxDescr;
		internal float maxHP;
	}

	private CarDescr _descr;

	public Car carDesc {
		set {
			// When value fails the truth test, the previously cached description stays in place.
			if (value) {
				value.GetCarDesc(out _descr.carxDescr);
				_descr.maxHP = GetPower(value, _descr.carxDescr);
			}
		}
	}

	private CarDescr _newDescr;

	public Car newCarDesc {
		set {
			if (value) {
				value.GetCarDesc(out _newDescr.carxDescr);
				_newDescr.maxHP = GetPower(value, _newDescr.carxDescr);
			}
		}
	}

	private void OnEnable() {
		Repaint();
	}

	/// <summary>
	/// Sweeps rpm from 800 to the rev limiter in 100 rpm steps and keeps the largest torque output
	/// t reported by the car's dyno. The readings come from the car's installed settings, so
	/// SetupNitroTorque installs a description before measuring. This returns 0 for a null
	/// description, or when the limiter is below 800.
	/// </summary>
	private float GetPower(Car car, CarDesc descr) {

		if (descr == null) {
			return 0f;
		}

		float maxP = 0f;
		for (float rpm = 800f; rpm <= descr.engine.revLimiter; rpm += 100f) {
			float w, t, p;
			car.GetDynoGraphAtRPM(rpm, out w, out t, out p);
			if (maxP < t) {
				maxP = t;
			}
		}
		return maxP;
	}

	private float GetWeight(CarDesc descr) {

		if (descr == null) {
			return 0f;
		}

		return descr.weight.mass;
	}

	private float GetGrip(CarDesc descr) {

		if (descr == null) {
			return 0f;
		}

		return UpgradeData2.GripGUI(descr);
	}

	private float GetShiftTime(CarDesc descr) {

		if (descr == null) {
			return 0f;
		}
		// Scaled by 1000, so a delay of 0.25 is shown as 250.
		return descr.gearBox.gearShiftingDelay * 1000f;
	}

	public void Repaint() {
		powerBar.Setup(_descr.maxHP, _newDescr.maxHP);
		weightBar.Setup(GetWeight(_descr.carxDescr), GetWeight(_newDescr.carxDescr));
		gripBar.Setup(GetGrip(_descr.carxDescr), GetGrip(_newDescr.carxDescr));
		shiftTimeBar.Setup(GetShiftTime(_descr.carxDescr), GetShiftTime(_newDescr.carxDescr));
	}

	public void SetupCarParams(Car descr1, Car descr2) {
		carDesc = descr1;
		newCarDesc = descr2;
		Repaint();
	}

	/// <summary>
	/// Both sides get the same car, so every difference is zero and no markers show.
	/// </summary>
	public void SetupCarParams(Car carX) {
		SetupCarParams(carX, carX);
	}

	/// <summary>
	/// Installs each cached description with the given nitro torque curve on the car and measures
	/// its peak with GetPower. It subtracts the cached peak without nitro, then puts back the car's
	/// own description saved in tmpDesc. SetCarDesc must come before each measurement, and carDesc
	/// and newCarDesc must already be set, because the copies start from them.
	/// </summary>
	public void SetupNitroTorque(
			Car car,
			CarDesc.TorqueCurveSample[] nitroTorque,
			CarDesc.TorqueCurveSample[] newNitroTorque) {
		float nitroPower = 0f;
		float newNitroPower = 0f;

		CarDesc tmpDesc = null;
		car.GetCarDesc(out tmpDesc);

		CarDesc nitroDesc = new CarDesc();
		nitroDesc.CopyFrom(_descr.carxDescr);
		nitroDesc.engine.torqueCurveSamples = nitroTorque;
		car.SetCarDesc(nitroDesc, true);
		nitroPower = GetPower(car, nitroDesc) - _descr.maxHP;
		nitroDesc.CopyFrom(_newDescr.carxDescr);
		nitroDesc.engine.torqueCurveSamples = newNitroTorque;
		car.SetCarDesc(nitroDesc, true);
		newNitroPower = GetPower(car, nitroDesc) - _newDescr.maxHP;

		car.SetCarDesc(tmpDesc, true);
		nitroBarTorque.Setup(nitroPower, newNitroPower);
	}

	public void SetupNitroDuration(float nitroDuration, float newNitroDuration) {
		nitroBarDuration.Setup(nitroDuration, newNitroDuration);
	}

}
