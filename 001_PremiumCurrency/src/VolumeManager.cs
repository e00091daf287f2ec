/*
 * Turns all audio on or off through AudioListener.volume, saves the choice under VOLUME and shows
 * the matching button sprite.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

public class VolumeManager : AutoInitMonoBehaviour {
  [SerializeField] private Image _buttonImage;
  [SerializeField] private Sprite _onSprite;
  [SerializeField] private Sprite _offSprite;

  private bool _volume;

  public override void Initialize() {
    if (_isInit) return;
    // Defaults to on when no value has been saved.
    _volume = PlayerPrefs.GetInt("VOLUME", 1) == 1;
    SetVolume(_volume);
    base.Initialize();
  }

  public void ChangeVolume() {
    _volume = !_volume;
    SetVolume(_volume);

    PlayerPrefs.SetInt("VOLUME", _volume ? 1 : 0);
    PlayerPrefs.Save();
  }

  private void SetVolume(bool active) {
    AudioListener.volume = active ? 1f : 0f;
    _buttonImage.sprite = active ? _onSprite : _offSprite;
  }
}
