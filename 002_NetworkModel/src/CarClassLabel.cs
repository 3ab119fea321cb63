/*
 * Shows the child object named after the current car class letter and hides the other class
 * letters. The display refreshes whenever carClass is set and whenever the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarClassLabel : MonoBehaviour
{
	static public Dictionary<InfoCarData.CarClass, string> classMap = new Dictionary<InfoCarData.CarClass, string>() {
		{ InfoCarData.CarClass.Chapter1, "c" },
		{ InfoCarData.CarClass.Chapter2, "b" },
		{ InfoCarData.CarClass.Chapter3, "a" },
		{ InfoCarData.CarClass.Chapter4, "m" },
		{ InfoCarData.CarClass.Chapter5, "s" },
		{ InfoCarData.CarClass.Chapter6, "e" }
	};

	private InfoCarData.CarClass _carClass;
	public InfoCarData.CarClass carClass
	{
		get { return _carClass; }
		set
		{
			_carClass = value;
			Repaint();
		}
	}

	void OnEnable()
	{
		Repaint();
	}

	void Repaint()
	{
		// For example, Chapter3 turns child "a" on and turns "c", "b", "m", "s" and "e" off. A
		// class that is not in classMap leaves every letter hidden.
		foreach (InfoCarData.CarClass car in classMap.Keys){
			var go = transform.Find(classMap[car]);
			if (go != null) {
				go.gameObject.SetActive(car == _carClass);
			}
		}
	}
}
