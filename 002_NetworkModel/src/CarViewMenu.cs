/// <summary>
/// Full view of a shop car: the shop switches to the left or right car's camera and pushes this screen,
/// where the camera is turned around the car; going back returns to the shop's centre camera.
/// </summary>
public class CarViewMenu : IScreen
{
    public UIButton backButton;

    private void Awake()
    {
        if (backButton)
            backButton.onClick.Add(new EventDelegate(PopMe));
    }

    public override void OnPop()
    {
        base.OnPop();
        var initer = GarageInitializer.Instance;
        if (!initer)
            return;
        var scene = initer.sceneData.Find(a => a.scene.activeSelf);
        if (scene == null)
            return;
        // The first controller is the centre camera (ShopMenu.CameraType.Center).
        for (int i = 0; i < scene.cameraControllers.Count; i++)
            scene.cameraControllers[i].gameObject.SetActive(i == (int)ShopMenu.CameraType.Center);
    }
}
