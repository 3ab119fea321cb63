/*
 * Serializable preset that pairs an id with paint, wheel paint and decal set ids, along with flags
 * for race-only, special and random use.
 */
using System;
using UnityEngine;

[Serializable]
public class CarVisualPreset
{
	[SerializeField]
	private int     _id;

	[SerializeField]
	private int     _paintId;

	[SerializeField]
	private int     _wheelPaintId;

	[SerializeField]
	private int     _decalSetId;

	[SerializeField]
	private bool    _raceOnly;

	[SerializeField]
	private bool    _special;

	/// <summary>
	/// Defaults to true, so a preset can be chosen at random unless this is turned off.
	/// </summary>
	[SerializeField]
	private bool    _useInRandom = true;

    public int Id
    {
        set {_id = value; }
        get { return _id; }
    }

    public int PaintId
    {
        get { return _paintId; }
        set { _paintId = value; }
    }

    public int WheelPaintId
    {
        get { return _wheelPaintId; }
        set { _wheelPaintId = value; }
    }
    public int DecalSetId
    {
        set { _decalSetId = value; }
        get { return _decalSetId; }
    }
    public bool UseInRandom
    {
        set{ _useInRandom = value; }
        // A preset whose paint id equals the custom preset id is never offered for random choice,
        // whatever the stored flag says.
        get { return _useInRandom && _paintId != Settings.customPresetId; }
    }

    public bool RaceOnly
    {
        set { _raceOnly = value; }
        get { return _raceOnly; }
    }
    public bool Special
    {
        set { _special = value; }
        get { return _special; }
    }
}
