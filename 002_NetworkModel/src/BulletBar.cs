/*
 * Runs a timed aiming game against the boss car. Each charge follows a random winding path of
 * angle and radius points built from its distance curve. While a charge is in aim, the on-screen
 * sight circles the boss target along that path. Update advances a shared clock, picks the first
 * charge in aim, projects the target and the sight into UI camera space and turns the shooting
 * controls on or off. A SHOOT press grades the hit by scaled distance, reduces boss health, plays
 * effects and marks the charge spent. A charge whose window runs out is reported as a Miss, and
 * the stage ends at zero health or after the last charge's window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletBar : CarController {
    /// <summary>
    /// The order of these values matters: DamageEffect.Distance compares them as integers, so
    /// neighbouring grades count as closer matches.
    /// </summary>
    public enum ShootType {
        Miss,
        Good,
        Perfect,
        EagleEye,
        None
    }

    /// <summary>
    /// One charge. Init turns the keys of its distance curve into a timed path, and Move walks that
    /// path against the shared clock, with startTime placing it on that clock.
    /// </summary>
    [System.Serializable]
    public class Bullet {
        public float startTime;
        public float baseDuration = 5f;
        public float baseRadius = 0.1f;
        /// <summary>
        /// Radians the sight turns between consecutive keys. Init varies each step by up to
        /// speedRandRange of this value and gives it a random sign.
        /// </summary>
        public float averageSpeed = Mathf.PI;
        public float speedRandRange = 0.1f;
        public Transform target;
        public AnimationCurve size;
        public AnimationCurve distance;

        /// <summary>
        /// Moment the bullet enters aim: startTime plus the first key's time in seconds.
        /// </summary>
        internal float Start {
            get {
                return startTime + startOffset;
            }
        }

        /// <summary>
        /// Fills angleRadius with the sight's angle in radians (x) and its distance (y) by
        /// interpolating between the two path points around the elapsed time.
        /// </summary>
        internal BulletState Move(float time, ref Vector2 angleRadius) {
            if (this.state == BulletState.Shooted)
                return BulletState.Shooted;

            if (time < Start) {
                return BulletState.InMagazine;
            }

            state = BulletState.InAim;
            // Point times are counted from startTime, not from Start, so at the start of aiming
            // locTime equals movements[0].time.
            float locTime = time - startTime;
            for (int i = 1; i < movements.Count; ++i) {
                if (locTime < movements[i].time) {
                    // Keys at 0.2, 0.6 and 1.0 with baseDuration 5 give points at 1, 3 and 5 s; at
                    // locTime 2 the segment is 1 to 3, so t = 0.5 and angle and radius lie midway.
                    float t = (locTime - movements[i - 1].time) / (movements[i].time - movements[i - 1].time);
                    angleRadius.x = movements[i - 1].angle * (1f - t) + movements[i].angle * t;
                    // currentDist keeps this radius for Dist2Target, which DoShot grades.
                    currentDist = (movements[i - 1].radius * (1f - t) + movements[i].radius * t) * baseRadius;
                    angleRadius.y = currentDist;
                    return state;
                }
            }

            // Past the last point the aim window has expired, so the bullet is marked spent. With
            // one key or none the loop never runs, so the bullet expires as soon as it reaches
            // Start.
            OnShoot();
            return state;
        }

        struct Point {
            internal float angle;
            internal float radius;
            internal float time;
        }

        /// <summary>
        /// Path points in time order, appended by Init; Move interpolates between neighbours.
        /// </summary>
        List<Point> movements = new List<Point>();
        internal float param;
        internal BulletState state;
        internal float duration;
        private float startOffset;
        private float currentDist = 0f;

        /// <summary>
        /// Middle of the aim window; Update takes the time left until the nearest such middle as
        /// TimeBeforeShoot.
        /// </summary>
        internal float CarsInPositionAt {
            get {
                return startTime + duration / 2f;
            }
        }

        internal float Dist2Target {
            get {
                return currentDist;
            }
        }

        /// <summary>
        /// Seconds until the last path point, never below zero; e.g. startTime 10, duration 5 and
        /// time 13 give 2.
        /// </summary>
        internal float TimeBeforeMiss(float time) {
            return Mathf.Max(0f, startTime + duration - time);
        }

        internal void OnShoot() {
            state = BulletState.Shooted;
        }

        internal void Init() {
            // The sight reads as far from the target until Move first sets a position.
            currentDist = 1f;
            Keyframe[] kf = distance.keys;
            if (kf.Length > 0) {
                // startOffset and duration are both measured from startTime: keys at 0.2 and 1.0
                // with baseDuration 5 mean aiming from startTime + 1 s to startTime + 5 s.
                startOffset = kf[0].time * baseDuration;
                duration = kf[kf.Length - 1].time * baseDuration;

                var angle = Random.value * 2f * Mathf.PI;
                movements.Add(new Point() {
                    angle = angle,
                    radius = kf[0].value,
                    time = kf[0].time * baseDuration
                });
                for (int i = 1; i < kf.Length; ++i) {
                    var speed = averageSpeed * Random.Range(1f - speedRandRange, 1f + speedRandRange);
                    // Each step turns the sight by about averageSpeed either way, so the path
                    // winds back and forth around the target.
                    angle += speed * (Random.value < 0.5f ? 1f : -1f);

                    movements.Add(new Point() {
                        angle = angle,
                        radius = kf[i].value,
                        time = kf[i].time * baseDuration
                    });
                }
            } else {
                // Without keys there is no aim window, and TimeBeforeMiss counts down only to
                // startTime.
                duration = 0f;
            }
        }
    }

    /// <summary>
    /// Pairs a grade and a hit point with an effect; GetEffect picks the entry with the smallest
    /// Distance.
    /// </summary>
    [System.Serializable]
    public class DamageEffect {
        public Transform point;
        public ShootType type;
        public FxSet effect;

        /// <summary>
        /// A grade mismatch costs 2 per step and a wrong point costs 1, so the grade dominates. The
        /// same grade at another point scores 1; a neighbouring grade at the same point scores 2.
        /// </summary>
        public int Distance(Transform t, ShootType st) {
            return Mathf.Abs((int)type - (int)st) * 2 + (point == t ? 0 : 1);
        }
    }

    /// <summary>
    /// InMagazine before Start, InAim while Move interpolates, and Shooted once fired or expired;
    /// Move never leaves Shooted.
    /// </summary>
    internal enum BulletState {
        InMagazine,
        InAim,
        Shooted
    }

    public delegate void OnShootUIEvent(ShootType shoot);

    /// <summary>
    /// HUD snapshot read through CurrentState; because it is a struct, callers get a copy.
    /// </summary>
    public struct ShootingState {
        public bool aiming;
        public float aimingTimeLeft;
        public int chargesLeft;
        public int health;
        public bool visualAiming;
        public Vector3 targeUIPos;
        public float targetScale;
        public Vector3 aimUIPos;
        public bool hudEnabled;

        public ShootType lastShoot;

        public ShootingState(int health, int charges) {
            this.aimingTimeLeft = 10f;
            this.chargesLeft = charges;
            this.health = health;
            this.visualAiming = this.aiming = false;
            this.targeUIPos = this.aimUIPos = Vector3.zero;
            this.targetScale = 0f;
            this.lastShoot = ShootType.None;
            this.hudEnabled = false;
        }
    }

    /// <summary>
    /// Perfect hits remove greatHit and Good hits goodHit; with these defaults, two Perfect and
    /// three Good hits take 20 to −1 and end the stage.
    /// </summary>
    public int bossHealth = 20;
    public int greatHit = 6;
    public int goodHit = 3;

    private Race race;
    public float height;
    public float width;
    public List<Race.Controls> controls;
    public Camera uiCamera;
    public List<Bullet> charges;
    private List<Bullet> bullets = new List<Bullet>();
    /// <summary>
    /// These are limits on the scaled sight distance: below greatZone is Perfect, below goodZone is
    /// Good, anything else is a Miss. Good can only occur when greatZone is the smaller limit.
    /// </summary>
    public float greatZone;
    public float goodZone;
    public float shootZone;
    /// <summary>
    /// Set from Pursuit.TargetReachedParam, or 1 without a Pursuit controller; it scales the graded
    /// distance and selects the marker size.
    /// </summary>
    private float shootScale;
    private const int verticesNum = 14;
    private const int trianglesNum = 6;
    public float switchTime = 1f;

    /// <summary>
    /// The bullet the sight follows this frame and the one DoShot fires at; Update clears and
    /// recomputes it every frame.
    /// </summary>
    private Bullet nearest;
    private float time;
    private float timeBeforeShootStarted = 10f;
    private Transform playerCrossPoi;
    private Transform bossTargetPoi;

	public float crossHeightOffset;
	public float crossDistanceOffset;
	public FixedCamera camera2setup;

    public float bossPoiOffset;

    public AnimationCurve onShootHeight;
    public AnimationCurve onShootDistance;

    public float playerPoiOffset = 1f;

    public PostProcessorParams defaultPP;
    public PostProcessorParams shootPP;

    private CarDragRace player;
    private Pursuit pursuit;

    /// <summary>
    /// Creates the two camera focus points once, as children of the player and the boss moved
    /// forward. Later calls return early because playerCrossPoi exists. It also resolves player,
    /// which Update needs for the Pursuit lookup.
    /// </summary>
    public void InitPoi() {
        if (playerCrossPoi)
            return;

        player = CarDragRace.holder.Resolve("player");
        var boss = CarDragRace.holder.Resolve("opponent1");

        playerCrossPoi = new GameObject("_CrossPoi").transform;
        playerCrossPoi.parent = player.transform;
        playerCrossPoi.localPosition = Vector3.forward * playerPoiOffset;

        bossTargetPoi = new GameObject("_TargetPoi").transform;
        bossTargetPoi.parent = boss.transform;
        bossTargetPoi.localPosition = Vector3.forward * bossPoiOffset;
    }

    /// <summary>
    /// Takes the first camera on the NGUI layer; sight and target positions are expressed in its
    /// world space.
    /// </summary>
    private void FindUICam() {
        int uiLayer = LayerMask.NameToLayer("NGUI");
        var cams = Camera.allCameras;
        foreach (var cam in cams) {
            if (cam.gameObject.layer == uiLayer) {
                uiCamera = cam;
                break;
            }
        }
    }

    FixedCamera.AnimValue onShootHeight_v;
    FixedCamera.AnimValue onShootDistance_v;

    public override void OnRaceStart() {
        base.OnRaceStart();

        InitPoi();

        // The state starts with one charge per configured bullet and health at bossHealth.
        currentState = new ShootingState(bossHealth, charges.Count);
        onShootHeight_v = new FixedCamera.AnimValue(onShootHeight, false);
        onShootDistance_v = new FixedCamera.AnimValue(onShootDistance, false);

        var boss = CarDragRace.holder.Resolve("opponent1");

        race = Race.Instance;
		proxy.Add(EventIds.SHOOT, OnPressShoot);
        // The new list holds the same Bullet objects, so ClearCharges empties it without touching
        // charges.
        bullets = new List<Bullet>(charges);
        foreach (var bullet in bullets) {
            bullet.Init();
            // Moves each target marker under the boss with its local offset kept, so the marker
            // follows the boss car.
            Attach(boss.transform, bullet.target);
        }
		time = 0f;
		// Shooting controls stay off until Update finds a bullet in aim.
		race.ControlsActivate(controls, false);
		Attach(car.transform, shootPosition);
    }

    /// <summary>
    /// Reparents but restores the local position and rotation, so the child takes the same offset
    /// under its new parent instead of keeping its world pose; a null child is ignored.
    /// </summary>
    private void Attach(Transform parent, Transform child) {
        if (child == null)
            return;

        var rot = child.localRotation;
        var pos = child.localPosition;
        child.parent = parent;
        child.localPosition = pos;
        child.localRotation = rot;
    }

    private void SetDebugText(string text) {
    }

    public void ClearCharges() {
        bullets.Clear();
    }

    /// <summary>
    /// Waits out the last bullet's remaining window, then ends the stage as BossGone.
    /// </summary>
    private IEnumerator NoBullets(float timeout) {
        yield return new WaitForSeconds(timeout);

        Complete(StageBase.StageEvent.BossGone);
    }

    /// <summary>
    /// Deactivating the object stops Update and this component's coroutines, so a pending NoBullets
    /// does not fire after a defeat.
    /// </summary>
    private void Complete(StageBase.StageEvent evnt) {
        StagesManager.ProcessEvent(evnt, null);
        this.gameObject.SetActive(false);
    }

    public float TimeBeforeShoot() {
        return timeBeforeShootStarted;
    }

    /// <summary>
    /// Aiming view from the player's cross point toward the boss target, blended over switchTime,
    /// with no animated height or distance.
    /// </summary>
    public FixedCamera.CamPOIInfo CameraInfo() {
        return new FixedCamera.CamPOIInfo(shootPP, 
            crossHeightOffset, 
            crossDistanceOffset, 
            bossTargetPoi, 
            switchTime, 
            0f, 
            playerCrossPoi, 
            null, null);
    }

    /// <summary>
    /// Same framing, switched to at once, with the on-shoot height and distance curves restarted.
    /// </summary>
    public FixedCamera.CamPOIInfo ShootCameraInfo() {
        this.onShootHeight_v.Reset();
        this.onShootDistance_v.Reset();
        return new FixedCamera.CamPOIInfo(shootPP, 
            crossHeightOffset,
            crossDistanceOffset,
            bossTargetPoi,
            0f,
            0f,
            playerCrossPoi,
            onShootHeight_v, onShootDistance_v);
    }

    private void ShootCameraAnim(FixedCamera cam) {
        onShootHeight_v.Reset();
        onShootDistance_v.Reset();
        cam.SetHO(onShootHeight_v);
        cam.SetDO(onShootDistance_v);
    }

    ShootingState currentState;

    void Update() {
        time += Time.deltaTime;
        if (debugTextCounter > 0f) {
            debugTextCounter -= Time.deltaTime;
            if (debugTextCounter < 0f) {
                debugText.text = string.Empty;
            }
        }

        nearest = null;
        timeBeforeShootStarted = 10f;
        var angleRadius = Vector2.zero;
        // Bullets are checked in list order. Move depends only on absolute time, so bullets the
        // loop skips after the first one in aim lose nothing but a delayed state change.
        foreach (var bullet in bullets) {
            var oldState = bullet.state;
            var newState = bullet.Move(time, ref angleRadius);
            if (newState == BulletState.Shooted) {
                // Only the frame of the change counts. DoShot has already set a bullet the player
                // fired to Shooted, so that bullet reports no second shot as a Miss here.
                if (oldState != newState) {
                    nearest = bullet;
                    DoShot(ShootType.Miss);
                }
                continue;
            }

            // Only bullets up to the first one in aim take part; e.g. time 12 and a window middle
            // at 14.5 give 2.5.
            timeBeforeShootStarted = Mathf.Min(bullet.CarsInPositionAt - time, timeBeforeShootStarted);
            if (newState == BulletState.InAim) {
                nearest = bullet;
                // The Pursuit controller is looked up once and cached.
                if (pursuit == null) {
                    pursuit = player.GetController<Pursuit>();
                }
                shootScale = pursuit != null ? pursuit.TargetReachedParam() : 1f;
                break;
            }
        }

        if (nearest != null && nearest.target != null) {
            if (uiCamera == null) {
                FindUICam();
            }

            // The main camera turns the target into screen pixels, and the UI camera turns those
            // pixels into UI world space.
            Vector3 pos = Camera.main.WorldToScreenPoint(nearest.target.position);
            var targetUIPos = uiCamera.ScreenToWorldPoint(pos);
            targetUIPos.z = 0f;
            var aimPos = pos;
            // Both axes scale the radius by screen width, so the path stays circular; a radius of
            // 0.05 on a 1920-pixel-wide screen puts the sight 96 pixels from the target.
            aimPos.x += Mathf.Cos(angleRadius.x) * angleRadius.y * Screen.width;
            aimPos.y += Mathf.Sin(angleRadius.x) * angleRadius.y * Screen.width;
            var aimUIPos = uiCamera.ScreenToWorldPoint(aimPos);
            aimUIPos.z = 0f;
            PlaceAim(targetUIPos, aimUIPos, nearest.size.Evaluate(shootScale));
        } else {
            HideAim();
        }

        // check player actions
        var oldAiming = currentState.aiming;
        currentState.aiming = (nearest != null);
        if (currentState.aiming) {
            currentState.aimingTimeLeft = nearest.TimeBeforeMiss(time);
        }

        if (currentState.aiming != oldAiming && currentState.aiming) {
            SetDebugText("SHOOT");
        }

        // Controls change only on a transition, so ControlsActivate runs once per change of
        // aiming.
        if (currentState.aiming != oldAiming) {
            race.ControlsActivate(controls, currentState.aiming);
        }
    }

    private void DoShot(ShootType shoot = ShootType.None) {
        if (nearest != null) {
            if (shoot == ShootType.None) {
                // Example: Dist2Target 0.05 with scale 1, greatZone 0.03 and goodZone 0.08 gives
                // Good, taking health from 20 to 17.
                var dist = nearest.Dist2Target * shootScale;
                shoot = ShootType.Miss;
                if (dist < greatZone) {
                    currentState.health -= greatHit;
                    shoot = ShootType.Perfect;
                } else if (dist < goodZone) {
                    currentState.health -= goodHit;
                    shoot = ShootType.Good;
                }
            }

            ShootCameraAnim(camera2setup);
            OnShootUI(shoot, nearest.target);

            // health is an int, so this means zero or below; the stage ends without marking the
            // bullet or spending a charge.
            if (currentState.health < Mathf.Epsilon) {
                Complete(StageBase.StageEvent.BossDefeated);
            } else {
                nearest.OnShoot();
                currentState.chargesLeft--;
                // After the last charge the stage waits out that bullet's window. An expired
                // bullet reported by Update has zero time left, so the stage ends right away.
                if (currentState.chargesLeft < 1) {
                    StartCoroutine(NoBullets(nearest.TimeBeforeMiss(time)));
                }
            }
        }
    }

    void OnPressShoot(EventIds id, bool isDown, float pressure) {
        // Fires on press only; a release does nothing.
        if (isDown) {
            DoShot();
        }
    }

    void OnDrawGizmos() {
        Gizmos.DrawCube(transform.position, new Vector3(width, height, 0f));
    }

    public void SetHudState(bool state) {
        currentState.hudEnabled = state;
    }

    public ShootingState CurrentState {
        get {
            return currentState;
        }
    }

    /// <summary>
    /// The smallest Distance wins, and ties keep the earlier entry. Distance is at most 9, so a
    /// non-empty list always yields its best entry's effect, and an empty list yields null.
    /// </summary>
    private FxSet GetEffect(ShootType st, Transform target) {
        int minDist = 20;
        FxSet fx = null;
        foreach (var de in damageEffect) {
            var dist = de.Distance(target, st);
            if (dist < minDist) {
                minDist = dist;
                fx = de.effect;
            }
        }
        return fx;
    }

    /// <summary>
    /// Places the effect at the target's origin with its local rotation kept, then plays it; a null
    /// effect is skipped.
    /// </summary>
    private void Play(FxSet eff, Transform target) {
        if (eff != null) {
            Attach(target, eff.transform);
            eff.transform.localPosition = Vector3.zero;
            eff.Play();
        }
    }

    internal void OnShootUI(ShootType shoot, Transform target) {
        currentState.lastShoot = shoot;

        if (delegateUI != null) {
            delegateUI(shoot);
        }

        Play(GetEffect(shoot, target), target);
        Play(shootEffect, shootPosition);

        HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.Shoot);

        // EagleEye shares the perfect sound; Miss and None get the miss sound.
        switch (shoot) {
            case ShootType.Perfect:
            case ShootType.EagleEye:
                AudioTools.PlayRandomSound(this.perfectShot);
                break;
            case ShootType.Good:
                AudioTools.PlayRandomSound(this.goodShot);
                break;
            default:
                AudioTools.PlayRandomSound(this.missShot);
                break;
        }
    }

    internal void PlaceAim(Vector3 targetP, Vector3 aimP, float targetScale) {
        currentState.targeUIPos = targetP;
        currentState.aimUIPos = aimP;
        currentState.targetScale = targetScale;
        // The sight sound plays only when the sight goes from hidden to shown, not on every frame
        // it moves.
        if (!currentState.visualAiming) {
            AudioTools.PlayRandomSound(showSight);
        }
        currentState.visualAiming = true;
    }

    internal void HideAim() {
        currentState.visualAiming = false;
    }

    public List<AudioClip> showSight;
    public List<AudioClip> perfectShot;
    public List<AudioClip> goodShot;
    public List<AudioClip> missShot;
    public GUIText debugText;
    public float debugTextDuration;
    private float debugTextCounter;

    /// <summary>
    /// Optional HUD callback, called with each shot's grade.
    /// </summary>
    public OnShootUIEvent delegateUI;

    public FxSet shootEffect;
    public List<DamageEffect> damageEffect;
    public Transform shootPosition;
}
