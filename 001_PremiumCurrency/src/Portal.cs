/*
 * Portal that spins from Awake onward. An in-portal asks LevelManager to load the next level the
 * first time a Player-tagged collider touches it. RotatePortalOnFinish stops the idle spin and
 * shrinks the portal, RotatePortalOnEnter grows it, and ClosePortalOnEnter shrinks it twice as
 * fast.
 */
using System.Collections;
using UnityEngine;

public class Portal : AudioPlayer {
  [SerializeField] private bool _isOutPortal;

  private bool _portalReached;
  private Coroutine _rotatingPortal;

  private void Awake() {
    _rotatingPortal = StartCoroutine(RotatingPortal());
  }

  private void OnDestroy() { StopAllCoroutines(); }

  private void PortalReached() {
    _portalReached = true;
    LevelManager.Instance.LoadNextLevel();
  }

  private IEnumerator RotatingPortal() {
    while (true) {
      transform.Rotate(0f, 0f, 45f * Time.deltaTime);
      yield return null;
    }
  }

  public IEnumerator RotatePortalOnFinish() {
    StopCoroutine(_rotatingPortal);
    _rotatingPortal = null;

    PlaySound();

    for (float i = 0; i < 0.5f; i += Time.deltaTime) {
      // Ends early if the portal was destroyed mid-animation, before its transform is touched.
      if (this == null) yield break;
      transform.Rotate(0f, 0f, (3600f * i * 2f + 15f) * Time.deltaTime);
      // Multiplying i by 2 maps the 0.5-second loop onto a 0-to-1 lerp; the spin speed rises from
      // 15 to about 3615 degrees per second.
      transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, i * 2f);
      yield return null;
    }
    transform.localScale = Vector3.zero;
  }

  public IEnumerator RotatePortalOnEnter() {
    PlaySound();

    for (float i = 0; i < 0.5f; i += Time.deltaTime) {
      transform.Rotate(0f, 0f, (3600f * (0.5f - i) + 45f) * Time.deltaTime);
      transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, i * 2f);
      yield return null;
    }
    transform.localScale = Vector3.one;
  }

  public IEnumerator ClosePortalOnEnter() {
    for (float i = 0; i < 0.25f; i += Time.deltaTime) {
      transform.Rotate(0f, 0f, (3600f * i * 4f + 15f) * Time.deltaTime);
      transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, i * 4f);
      yield return null;
    }
    transform.localScale = Vector3.zero;
  }

  private void OnTriggerEnter2D(Collider2D col) {
    // Out-portals and portals already reached ignore triggers, so each portal calls LoadNextLevel
    // only once.
    if (_portalReached || _isOutPortal) return;
    if (col.CompareTag("Player")) {
      PortalReached();
    }
  }
}
