/*
 * A serializable wheel paint record: an id, a colour and a rim id. Create is the only way to build
 * one, and RimId falls back to the stock rim.
 */
using UnityEngine;


[System.Serializable]
public class WheelPaintDesc
{
  [SerializeField] int _id;
  [SerializeField] Color _color = Color.gray;
  [SerializeField] string _rimId = CarWheels.StockRimId;

  private WheelPaintDesc(int id)
  {
    _id = id;
  }

  public int Id
  {
    get => _id;
    set => _id = value;
  }

  public Color Color
  {
    get => _color;
    set => _color = value;
  }

  public string RimId
  {
    get
    {
      // Null or empty values are normalised and written back, so later reads return Stock
      // directly.
      if(_rimId == null || _rimId == string.Empty)
        _rimId = CarWheels.StockRimId;

      return _rimId;
    }
    set => _rimId = value;
  }

  public static WheelPaintDesc Create(int id) => new WheelPaintDesc(id);
}
