using UnityEngine;
using Xunit;

// The game's rendering services run in the engine stand-in's player loop.
public class VisualTests
{
    static Texture2D Tex(string name, int size)
    {
        var t = new Texture2D(size, size);
        t.name = name;
        return t;
    }

    // Job 48: the car wears its custom wheel paint, a rim of the shipped rims library in the player's colour: the
    // rim's model and its material setup replace the stock ones and the colour goes to the rims' material setup.
    [Fact]
    public void CustomRimIsShownInTheWheelColour()
    {
        var settings = TestGame.NewPlayer();
        settings.currentCar.CustomWheelPaint = new NetworkModel.WheelPaint { RimId = "Rim_sport", R = 1, G = 0.5, B = 0, A = 1 };
        var car = (GameObject)Object.Instantiate(Resources.Load("CarGarage/compact_coupe"));
        var visual = car.GetComponent<CarVisual>();
        visual.settings = CarVisualSettings.LoadSettingsByCarName("compact_coupe");
        visual.ApplyCustomWheels();

        Assert.Equal("Rim_sport", visual.carWheels.rimId);
        var rims = (MaterialSetuperAsset)Resources.Load("CarGarage/Materials/rims");
        Assert.Equal(new Color(1f, 0.5f, 0f), rims.color);
    }

    // Job 71, car ambient occlusion: a car's AO quad (ProjectOnRoad) lies on the road under the car, and
    // CarAOManager draws every quad in one shared mesh: the quad's world vertices, its uvs moved into the
    // atlas, and its alpha in the integer part of u. A car off the ground fades its shadow.
    [Fact]
    public void CarShadowIsDrawnOnTheRoadInTheSharedMesh()
    {
        PlayerLoop.Reset();
        var road = new GameObject("road").AddComponent<BoxCollider>();
        road.size = new Vector3(100, 1, 100);
        road.transform.position = new Vector3(0, -0.5f, 0);   // surface at y = 0

        CarAOManager.Init();
        var car = new GameObject("car");
        car.transform.position = new Vector3(3, 0.5f, 7);
        var ao = new GameObject("ao");
        ao.transform.parent = car.transform;
        ao.transform.localPosition = new Vector3(0, -0.5f, 0);
        var quad = new Mesh();
        quad.vertices = new[] { new Vector3(-1, 0, -2), new Vector3(1, 0, -2), new Vector3(1, 0, 2), new Vector3(-1, 0, 2) };
        quad.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
        quad.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        ao.AddComponent<MeshFilter>().sharedMesh = quad;
        var material = new Material(Shader.Find("Optimized/CarAmbientShadow"));
        material.mainTexture = Tex("car_occ", 32);
        ao.AddComponent<MeshRenderer>().sharedMaterial = material;
        ao.AddComponent<ProjectOnRoad>();

        PlayerLoop.Run(3);
        var shared = GameObject.Find("CarAOManager").GetComponent<MeshFilter>().sharedMesh;
        Assert.False(ao.GetComponent<Renderer>().enabled);          // drawn by the manager instead
        int[] triangles = shared.triangles;                            // the buffers' spare room is degenerate
        Assert.Equal(quad.triangles, new[] { triangles[0], triangles[1], triangles[2], triangles[3], triangles[4], triangles[5] });
        for (int i = 6; i < triangles.Length; i++)
            Assert.Equal(0, triangles[i]);
        Vector3[] world = shared.vertices;
        for (int i = 0; i < 4; i++)
            Assert.True((world[i] - (car.transform.position + new Vector3(0, -0.48f, 0) + quad.vertices[i])).magnitude < 1e-3f);
        Vector2[] uvs = shared.uv;
        for (int i = 0; i < 4; i++)
            Assert.Equal(100f, Mathf.Floor(uvs[i].x));                 // on the road: alpha 1

        car.transform.position = new Vector3(3, 1.5f, 7);              // 1 m up, half of the fade height
        PlayerLoop.Run(3);
        shared = GameObject.Find("CarAOManager").GetComponent<MeshFilter>().sharedMesh;
        Assert.True(Mathf.Abs(ao.transform.position.y - 0.02f) < 1e-3f); // the shadow stays on the road
        uvs = shared.uv;
        for (int i = 0; i < 4; i++)
            Assert.Equal(50f, Mathf.Floor(uvs[i].x));
    }
}
