/*
 * Moves the eyes up or down with the player's vertical velocity and toggles between small and big
 * eye sprites.
 */
using UnityEngine;

#pragma warning disable 0649

public class PlayerEyes : MonoBehaviour {
  [SerializeField] private SpriteRenderer _sprite;
  [SerializeField] private Vector2 _clamp;
  [SerializeField] private Rigidbody2D _playerRigidbody;
  [SerializeField] private Sprite _smallEyes;
  [SerializeField] private Sprite _bigEyes;

  private Vector2 _targetPosition;

  private void FixedUpdate() {
    // A velocity of -20 gives -2, which _clamp then limits; the lerp moves toward the target at a
    // rate of about 5 per second.
    _targetPosition = new Vector2(0f, _playerRigidbody.velocity.y * 0.1f);
    _targetPosition.y = Mathf.Clamp(_targetPosition.y, _clamp.x, _clamp.y);

    transform.localPosition = Vector2.Lerp(transform.localPosition, _targetPosition, 5f * Time.deltaTime);
  }

  public void SwapEyes() {
    _sprite.sprite = _sprite.sprite == _smallEyes ? _bigEyes : _smallEyes;
  }
}
