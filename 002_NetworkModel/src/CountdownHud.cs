/*
 * Plays the Countdown animation while the race's countdown stage is active and showing numbers,
 * timed to the counter's start value.
 */
using UnityEngine;

public class CountdownHud : MonoBehaviour {
    private Race race;
    private Countdown countdown;
    private new Animation animation;

    void Awake() {
        animation = GetComponent<Animation>();
    }

    // Use this for initialization
	void Start () {
        race = Race.Instance;
        var stage = race.stage;
        // Walks the stage chain from the current stage until a Countdown is found or the chain
        // ends.
        while (stage != null && countdown == null) {
            countdown = stage as Countdown;
            if (!countdown) {
                stage = stage.next;
            }
        }
	}
    
	void Update () {
        if (!countdown || !countdown.stageActive || !countdown.showNumbers) {
            return;
        }

        if (!animation.isPlaying) {
            animation["Countdown"].time = 0f;
            // At speed 1, a 5 s clip with a counter of 3 gets speed 5/3 and so lasts 3 s.
            animation["Countdown"].speed *= animation["Countdown"].length / countdown.counerInitialValue;
            animation.Play("Countdown");
        }
	}
}
