/*
 * Shop pin counted as completed, and so not selectable, when its carClass is neither All nor the
 * current car class.
 */
using UnityEngine;

public class MapPinShop : MapPin
{
	public InfoCarData.CarClass carClass;
	public override bool isCompleted 
	{ 
		get
		{
			return InfoCarData.CurrentCarClass() != carClass && carClass != InfoCarData.CarClass.All;
		}
	}
}
