/*
 * Inspector-set catalogue data for one car: title, price, linked drag-race and garage components,
 * textures and wheels, all exposed read-only.
 */
using UnityEngine;

public class CarStaticData : MonoBehaviour
{
    [SerializeField]
    private string _title = string.Empty;
    [SerializeField]
    private int _price;
    [SerializeField]
    private CarDragRace _carDragRace;
    [SerializeField]
    private CarGarage _carGarage;
    [SerializeField]
    private Texture _carLogo;
    [SerializeField]
    private Texture _carPanelImage;
    [SerializeField]
    private Texture _carBrandLogo;
    [SerializeField]
    private CarWheel[] _carWheels;

    public string title { get { return _title; } }
    public int price { get { return _price; } }
    public CarDragRace carDragRace { get { return _carDragRace; } }
    public CarGarage carGarage { get { return _carGarage; } }
    public Texture carLogo { get { return _carLogo; } }
    public Texture carPanelImage { get { return _carPanelImage; } }
    public Texture carBrandLogo { get { return _carBrandLogo; } }
    public CarWheel[] carWheels { get { return _carWheels; } }

    /// <summary>
    /// Each flag is a single bit that can be combined with OR for Load and Unload. LOAD_ALL is the
    /// three flags together.
    /// </summary>
    public const uint LOAD_TEXTURES_GARAGE = 0x1U;
    public const uint LOAD_CAR_DRAG_RACE = 0x2U;
    public const uint LOAD_CAR_GARAGE = 0x4U;
    public const uint LOAD_ALL = 0x7U;

    public void Load(uint mask)
    {
    }
    public void Unload(uint mask)
    {

    }
}
