/*
 * Plays a randomly chosen clip from a serialized list on the object's AudioSource; Diamond and
 * Portal inherit it and call PlaySound.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioPlayer : MonoBehaviour {
  private AudioSource _audio;

  protected AudioSource Audio {
    get {
      // Cached on first access, so callers need no setup in Awake.
      if (_audio == null) _audio = GetComponent<AudioSource>();
      return _audio;
    }
  }

  [SerializeField] private AudioClip[] _playableClips;

  public void PlaySound() {
    Audio.clip = GetRandomClip();
    Audio.Play();
  }

  private AudioClip GetRandomClip() {
    if (_playableClips == null || _playableClips.Length == 0) return null;
    if (_playableClips.Length == 1) return _playableClips[0];
    return _playableClips[Random.Range(0, _playableClips.Length)];
  }
}
