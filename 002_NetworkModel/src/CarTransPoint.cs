/*
 * Spawns a car when the obstacle starts and holds it at this transform every frame, facing
 * backward, so it rides along as a DynamicObstacle. Unhook releases it, gives it the parent
 * traffic car's velocity and detaches it.
 */
using UnityEngine;

public class CarTransPoint : DynamicObstacle
{
    public string carName;
    public TrafficAgent parentCar;
    public string driverName = "opponent1";
    public CarController.CarXsetupData carXsetup = new CarController.CarXsetupData(true, true, 0);

    private Race race;
    private CarDragRace car = null;
    protected override void Start()
    {
        base.Start();

        race = Race.Instance;
        // The car gets maximum upgrades and, if carXsetup asks for it, the CarX setup before it is
        // tied to this obstacle.
        car = race.CreateCar(carName, driverName, driverName == "player" ? 0 : -1, 1);
        CarUpgradeData upgradeData = car.GetComponent<CarUpgradeData>();
        upgradeData.upgrades = new UpgradeData2.UpgradeList(false).MaxUpgrades();
        car.transform.position = transform.position;
        car.transform.forward = -transform.forward;
        if (carXsetup.setupCarX)
        {
            carXsetup.Setup(car);
        }

        car.obstacle = this;

        StartObstacle(this, Severity());
    }

    void Update()
    {
        if (car)
        {
            Vector3 carPos = transform.position;
            // Only x and z follow this transform; the car keeps its own height.
            carPos.y = car.transform.position.y;
            car.transform.position = carPos;
            car.transform.forward = -transform.forward;
        }
    }

    public void Unhook()
    {
        StopObstacle();
        // The car's obstacle is cleared only if it still points here, so a newer obstacle stays in
        // place. Clearing car afterwards stops Update from moving it.
        if (car.obstacle == this)
        {
            car.obstacle = null;
        }

        if (parentCar)
        {
            car.rigidbody.velocity = parentCar.velocity;
        }

        car.transform.parent = null;
        car = null;
    }
}
