/*
 * Lets the player choose a color and clear-coat material for the current car, previews the choice
 * and charges for it. OnPush backs up the current color, material and paint and decal ids, then
 * switches the car to the custom preset. After that, every picker or material change writes into
 * the custom preset's paint and reapplies it (Repaint, then UpdateCar). BuyIt spends the price,
 * stores the paint in the profile, sets buy and pops the screen. OnPop restores the backups only
 * when nothing was bought.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class CustomizationCustomScreen : IScreen
{
	private CarShower carShower;

	public CarMaterialList materialSelector;
	public UIButton buyButton;
	public UILabel commonPriceLabel;
	public UILabel premiumPriceLabel;
	public PaintPrice paintPrice;
	public UIButton randomButton;
	public float repaintDelay = 0f;

	public ColorPickerNgui colorPicker;

	/// <summary>
	/// OnEnable resets this to transparent black, so the first Update afterwards repaints unless
	/// the picker holds exactly that color.
	/// </summary>
	private Color prevColor;

	// backuping values
	private ClearCoatType saveMaterial;
	private Color saveColor;
	private int savePaintDataId;
	private int saveDecaSetId;
	/// <summary>
	/// Only a successful purchase sets this true; OnPop reads it to decide whether to restore the
	/// backups.
	/// </summary>
	private bool buy;
	
	/// <summary>
	/// Start, OnEnable and OnPush all call this, so carShower is set whichever of them runs first.
	/// </summary>
	private void ResolveDependencies()
	{
		carShower = CarShower.holder.Resolve();
	}

	private string carName
	{
		get { return Settings.Instance.currentCar.Model; }
	}

	private bool screenInStack
	{
		get { return ScreenController.instance.ScreenInStack<CustomizationCustomScreen>(); }
	}

	private CarVisualSettings paintData
	{
		get { return carShower.carVisual.settings; }
	}

	private CarPaintDesc customPaint
	{
		// Looked up afresh on each access by matching the custom preset id.
		get { return paintData.Paints.Find(p => p.Id == Settings.customPresetId); }
	}

	private void Start()
	{
		ResolveDependencies();
		buyButton.onClick.Add(new EventDelegate(BuyIt));

		randomButton.onClick.Add(new EventDelegate(RandomPaint));

		materialSelector.AddListener(()=> OnMaterialChange());
	}

	private void OnEnable()
	{
		ResolveDependencies();
		prevColor = new Color(0,0,0,0);
	}

	public override void OnPush()
	{
		ResolveDependencies();
		// The backup must be read before ApplyPreset below replaces the car's active paint.
		var carVisual = carShower.carVisual;
		
		// back up values
		saveColor = carVisual.settings.Paint.palette[0];
		saveMaterial = carVisual.settings.Paint.clearCoatType;

		// set the custom preset
		carVisual.ApplyPreset(Settings.customPresetId);

		// and save these variables
		savePaintDataId = paintData.PaintId;
		saveDecaSetId = paintData.DecalsId;

		// The ids captured just above are what OnPop hands back to these same calls when leaving
		// without a purchase.
		paintData.ChangeCustomPaint(Settings.customPresetId);
		paintData.ChangeCustomDecalSet(Settings.customPresetId);
		
		colorPicker.color = saveColor;
		materialSelector.currentMaterial = saveMaterial;
		
		buy = false;

		// update buy btns
		Reset();
	}

	public override void OnPop()
	{
		// After a purchase this is customPresetId; otherwise it is the car's earlier preset, which
		// is reapplied below.
		int prevCarPaintId = Settings.Instance.currentCar.PaintId;
		// update only if buy is canceled
		Reset();
		if (!buy)
		{
			customPaint.palette[0] = saveColor;
			paintData.ChangeCustomPaint(savePaintDataId);
			paintData.ChangeCustomDecalSet(saveDecaSetId);
			carShower.carVisual.ApplyPreset(prevCarPaintId);
		}
	}

	private void BuyIt()
	{
		var price = GetPrice();
		string currencyField = "color";
		// On failure the bank opens with the same price.
		if (price.SpendIt(Money.SpendType.DesignExterior, currencyField))
		{
			//save change
			Color pickedColor = colorPicker.color;
			ClearCoatType pickedClearCoatType = materialSelector.currentMaterial;
			saveColor = pickedColor;
			saveMaterial = pickedClearCoatType;
			
			// The paint is stored as alpha, red, green, blue and the material as an int.
			Settings.Instance.currentCar.CustomPaint = 
				new NetworkModel.Paint(pickedColor.a, pickedColor.r, pickedColor.g, pickedColor.b, (int) pickedClearCoatType);
			Settings.Instance.currentCar.PaintId = Settings.customPresetId;

			// set the original info for new custom
			NetworkModel.CustomPaintInfo customPaintInfo = new NetworkModel.CustomPaintInfo();
			var prs = paintData.GetPresetById(Settings.customPresetId);
			customPaintInfo.PaintId = prs.PaintId;
			customPaintInfo.WheelPaintId = prs.WheelPaintId;
			customPaintInfo.DecalSetId = prs.DecalSetId;
			// The original preset id is carried over from the previous custom info.
			customPaintInfo.OriginalPresetId = Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId;
			Settings.Instance.currentCar.CustomPresetInfo = customPaintInfo;
				
			// temp set user picked paints and decals
			Settings.Instance.currentCar.PaintId = Settings.customPresetId;
			paintData.ChangeCustomPaint(Settings.customPresetId);
			paintData.ChangeCustomDecalSet(Settings.customPresetId);
			
			// Set before PopScreen below, so that OnPop, when it runs for this pop, keeps the
			// purchased paint.
			buy = true;
			Settings.Instance.SaveProfile();
			Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = true;
			carShower.GenerateThumbnalIfNeeded();
			
			// exit
			ScreenController.instance.PopScreen();
			
			// GameEvents
			var factors = new System.Collections.Generic.List<Tuple<string, string>>
				{
					new Tuple<string, string>( "Car", Settings.Instance.profile.CurrentCar ),
					new Tuple<string, string>( "Type", "CarPaint" ),
					new Tuple<string, string>( "Lvl", Fame.instance.level.ToString() )
				};
			GameEvents.Push( GameEvents.Event.BuyStyling, factors );
		}
		else
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.CustomizationCustom, price);
		}
	}

	private void Update()
	{
		// Repaints only when the picker color changed since the last frame.
		if (prevColor != colorPicker.color)
		{
			Repaint();
		}
		prevColor = colorPicker.color;
	}

	private void OnMaterialChange()
	{
		Repaint();
	}

	private void Reset()
	{
		// reset values
		colorPicker.color = saveColor;
		materialSelector.currentMaterial = saveMaterial;
		
		Repaint();
	}

	private void RandomPaint()
	{
		// The integer overload excludes the upper bound, so the index stays within toggles; the
		// random color is always opaque.
		materialSelector.selected = Random.Range(0, materialSelector.toggles.Count);
		colorPicker.color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f), 1f);
		Repaint();
	}

	public void Repaint()
	{
		Money price = GetPrice();
		commonPriceLabel.text = price.ToStringCommon(true).Replace("$", string.Empty);
		// Exactly one label shows: the premium price when premium is above 0, otherwise the common
		// price with "$" removed.
		commonPriceLabel.gameObject.SetActive(price.premium <= 0);
		premiumPriceLabel.text = price.ToStringPremium(true);
		premiumPriceLabel.gameObject.SetActive(price.premium > 0);

		bool colorEquals = colorPicker.color == saveColor;
		bool materialEquals = materialSelector.currentMaterial == saveMaterial;

		// Despite its name, allEquals is true when the color or the material differs from the
		// backup. Buying therefore needs a real change; the same color with a different material
		// enables it.
		bool allEquals = !colorEquals || !materialEquals;
		buyButton.isEnabled = allEquals;
		
		// Preload preset
		UpdateCar();
	}

	private void UpdateCar()
	{
		UpdateCustomPaint();
		var carVisual = carShower.carVisual;
		carVisual.ApplyPreset(Settings.customPresetId);
	}

	private Money GetPrice()
	{
		PaintPrice.PaintPriceData priceData = paintPrice.GetPriceByName(carName);

		var price = new Money();
		// The price is the car's custom base price plus the surcharge listed for the selected
		// material; with no listing, only the base price is charged.
		price += priceData.customPrice;

		var matPrice = priceData.materialPrices.Find(a => a.material == materialSelector.currentMaterial);

		if (matPrice != null)
		{
			price += matPrice.price;
		}

		return price;
	}

	private CarPaintDesc UpdateCustomPaint()
	{
		// Writes the picker and selector values into the custom paint, so the ApplyPreset in
		// UpdateCar previews them.
		customPaint.palette[0] = colorPicker.color;
		customPaint.clearCoatType = materialSelector.currentMaterial;
		return customPaint;
	}
}
