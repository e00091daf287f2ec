using System.Collections;
using UnityEngine;

#pragma warning disable 0649

/// <summary>
/// Shakes its own transform for a short time, then puts it back exactly where it was. A Shake
/// during a shake starts over from that same place.
/// </summary>
public class CameraShake : MonoBehaviour {
  [SerializeField] private float _duration = 0.2f;
  [SerializeField] private float _strength = 0.1f;

  private Vector3 _restPosition;
  private Coroutine _shaking;

  public void Shake() {
    if (_shaking != null) {
      StopCoroutine(_shaking);
      transform.localPosition = _restPosition;
    }
    _restPosition = transform.localPosition;
    _shaking = StartCoroutine(Shaking());
  }

  private IEnumerator Shaking() {
    for (float t = 0f; t < _duration; t += Time.deltaTime) {
      transform.localPosition = _restPosition + new Vector3(Random.Range(-_strength, _strength), Random.Range(-_strength, _strength), 0f);
      yield return null;
    }
    transform.localPosition = _restPosition;
    _shaking = null;
  }
}
