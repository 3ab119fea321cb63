/*
 * A serializable holder for the car windows' tint colour, which defaults to black at half alpha.
 */
using System;
using UnityEngine;


[Serializable]
public class CarWindowsSettings
{
    public Color tint = new Color(0, 0, 0, 0.5f);
}
