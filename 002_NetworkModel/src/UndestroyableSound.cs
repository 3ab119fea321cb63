/*
 * Plays one clip on an AudioSource added at Start and keeps the object across scene loads. Once
 * playback has started and then stopped, Update destroys the object if destroyAfterPlay is set.
 */
using UnityEngine;

public class UndestroyableSound : MonoBehaviour {
  public AudioClip sound;
  public bool like2D = true;
  public float volume = 1;
  public bool playOnAwake = true;
  public bool loop;
  public bool destroyAfterPlay = true;

  private AudioSource _source;
  private bool _wasPlaying;

  public bool isPlaying { get { return _source && _source.isPlaying; } }
  private void Start() {
    if(!_source) {
      //Создание источника звука, если его нет
      _source = gameObject.AddComponent<AudioSource>();
    }

    _source.clip = sound;
    _source.loop = loop;
    _source.volume = volume;
    if(like2D) {
      _source.spatialBlend = 0;
    }

    if(playOnAwake) {
      Play();
    }

    DontDestroyOnLoad(gameObject);
  }

  public void Play() {
    if(_source) {
      if(Settings.Instance.soundEnabled) {
        _source.Play();
      }
      // Set even when sound is disabled, so the next Update sees "not playing" and destroys the
      // object.
      _wasPlaying = true;
    }
  }

  public void Stop() {
    if(_source) {
      _source.Stop();
    }
  }

  private void Update() {
    // A looping clip keeps isPlaying true, so only Stop or a finished clip triggers removal.
    if(!isPlaying && _wasPlaying && destroyAfterPlay) {
      DestroyImmediate(gameObject);
    }
  }
}
