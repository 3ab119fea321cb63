/*
 * Fills a car card with name and type labels and with a thumbnail texture. The thumbnail is
 * fetched asynchronously from the car thumbnail source by car id and visual preset.
 */
using UnityEngine;

public class CarTexture : MonoBehaviour
{
	[SerializeField]
	UITexture carTexture;

	[SerializeField]
	UILabel carNameTxt;

	[SerializeField]
	UILabel carTypeTxt;


	public void SetCarNameByID(string carID)
	{
		// The car info lookup runs only when a name label is assigned.
		if (carNameTxt)
		{
			var carInfo = InfoCarData.instance.CarInfoByName(carID);
			SetCarName(carInfo.fullName);
		}
	}

	public void SetCarName(string carName)
	{
		if (carNameTxt)
		{
			carNameTxt.text = carName;
		}
	}

	public void LoadTexture(string carID, InfoCarData.CarModification modification)
	{
		var settings = CarVisualSettings.LoadSettingsByCarName(carID, true);
		if (settings != null){
			// Takes the first preset whose RaceOnly flag matches whether the Race modification was
			// requested. If no settings are found, the texture is left as it is.
			var preset = settings.Presets.Find(p => p.RaceOnly == (modification == InfoCarData.CarModification.Race));
			if (preset != null){
                LoadTexture(carID, preset.Id);
			}
			else{
				Debug.LogError(carID + " Preset is null! ");
			}
		}

	}

	public void LoadTexture(string carID, int presetID){
		// The texture is applied in the callback, so it changes when the thumbnail arrives rather
		// than when this call returns.
		InfoCarData.instance.carThumbnails.GetThumbnailForCar(carID, presetID, res =>{
			SetTexture(res);
		});
	}

	public void SetCarType(string type)
	{
		if (carTypeTxt)
		{
			carTypeTxt.text = type;
		}
	}

	public void SetTexture(Texture texture){
		carTexture.mainTexture = texture;
	}

	public Texture GetTexture(){
		return carTexture.mainTexture;
	}
}
