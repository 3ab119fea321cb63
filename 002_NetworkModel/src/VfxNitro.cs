/*
 * Plays or stops the nitro particle emitters when the car's turbo charge turns on or off. Awake
 * picks the drag or slalom flavour from the parent's name and, in custom races, the race stage in
 * which this flavour must not start. Update reacts only to turbo changes and skips starting during
 * that stage.
 */
using UnityEngine;

[AddComponentMenu("Vfx/Nitro")]
public class VfxNitro : MonoBehaviour
{
    [SerializeField] private ParticleSystem[] emitters;

    private CarDragRace _car;
    private bool _effectEnabled;
    private bool _started;
    private LevelData.RaceType _skipRaceType;
    private NitroEffectType _effectType;

    private void Awake()
    {
        if (Race.IsTestRace())
        {
            gameObject.SetActive(false);
            return;
        }

        _car = gameObject.GetComponentOnParent<CarDragRace>();

        bool isSlalom = transform.parent.name.EndsWith("_slalom");

        if (isSlalom)
        {
            _effectType = NitroEffectType.Slalom;
        }
        else
        {
            _effectType = NitroEffectType.Drag;
        }

        var levelData = Settings.Instance.levelData;

        // In custom races each flavour sits out the other flavour's stage, so a drag effect skips
        // the Slalom stage. Other races use Custom as the skip value.
        if(levelData != null && levelData.raceType == LevelData.RaceType.Custom)
        {
            _skipRaceType = _effectType == NitroEffectType.Drag ? LevelData.RaceType.Slalom : LevelData.RaceType.Drag;
        }
        else
        {
            _skipRaceType = LevelData.RaceType.Custom;
        }
    }
    
    private void Update()
    {
        if (_effectEnabled != _car.IsTurboChargeActive)
        {
            // The state is recorded before the stage check, so a turbo start swallowed in the
            // skipped stage is not replayed until the next change. _started lets a stop through
            // even in that stage once the emitters were started.
            _effectEnabled = _car.IsTurboChargeActive;

            if (!_started && Settings.Instance.levelData.CurrentRaceStage == _skipRaceType)
            {
                return;
            }
            
            _started = _effectEnabled;
            
            foreach (var emitter in emitters)
            {
                if (_effectEnabled)
                {
                    emitter.Play();
                }
                else
                {
                    emitter.Stop();
                }
            }
        }
    }
}
