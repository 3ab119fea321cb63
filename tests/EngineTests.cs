using UnityEngine;
using Xunit;

// The engine stand-in's player loop running the game's own scripts. The player loop is one shared static state, so the
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
    [Fact]
    public void DeadTimeDestroysTheEffectAfterItsTime()
    {
        PlayerLoop.Reset();
        var prefab = PlayerLoop.CreatePrefab("Effect");
        prefab.AddComponent<DeadTime>().deadTime = 0.5f;

        var fx = Object.Instantiate(prefab);   // the copy wakes with deadTime copied and schedules its own Destroy
        PlayerLoop.RunFor(0.4f);
        Assert.True(fx);
        Assert.Equal(0.5f, fx.GetComponent<DeadTime>().deadTime);

        PlayerLoop.RunFor(0.2f);
        Assert.False(fx);                      // destroyed: compares equal to null, as in Unity
        Assert.True(fx == null);
        Assert.True(prefab);                   // the prefab itself is untouched
    }
}
