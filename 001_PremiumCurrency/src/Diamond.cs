/*
 * Collectible that gives one DIAMONDS currency the first time a Player-tagged collider touches it.
 * It then plays its sound and collect animation and destroys itself after 0.55 seconds.
 */
using System.Collections;
using UnityEngine;

#pragma warning disable 0649

public class Diamond : AudioPlayer {
  [SerializeField] private Animator _spriteAnimator;

  private bool _collected;

  private Coroutine _killCoroutine;

  private void Awake() {
    float r = Random.Range(0f, 360f);
    transform.Rotate(0f, r, 0f);
  }

  private void OnDestroy() {
    if (_killCoroutine != null) StopCoroutine(_killCoroutine);
  }

  private IEnumerator KillDiamond() {
    PlaySound();
    _spriteAnimator.Play("CollectDiamond");

    yield return new WaitForSeconds(0.55f);
    Destroy(gameObject);
  }

  private void OnTriggerEnter2D(Collider2D col) {
    // Ignores repeat triggers during the 0.55-second animation, so each diamond pays only once.
    if (_collected) return;
    if (col.CompareTag("Player")) {
      PremiumCurrency.CurrencyManager.IncrementCurrency("DIAMONDS", 1);
      _collected = true;
      _killCoroutine = StartCoroutine(KillDiamond());
    }
  }
}
