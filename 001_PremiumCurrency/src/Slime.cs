/*
 * Player body that bounces off surfaces. When it lands on something facing upward it sticks for a
 * quarter second with zero gravity, then is pushed out along the contact normal. Touching a
 * Finish-tagged trigger counts as a fall and hands control to PlatformIntersitial. On the start of
 * level loading the body is hidden, moved back to its start position and made kinematic. When
 * loading completes it is re-enabled with a small upward push. _wasPlayerRestarted tells a splash
 * still in progress not to push the body after such a reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (Rigidbody2D))]
public class Slime : MonoBehaviour
{
    [SerializeField]
    private Animator _slimeAnimator;
    [SerializeField]
    private float _bounceForce;
    [SerializeField]
    private Collider2D _startPlatform;
    [SerializeField]
    private SwipePlatform _platformInput;
    [SerializeField]
    private ParticleSystem _splashParticles;
    [SerializeField]
    private PlayerEyes _playerEyes;
    [SerializeField]
    private AudioPlayer _jumpAudio;
    [SerializeField]
    private AudioPlayer _fallAudio;
    [SerializeField]
    private AudioPlayer _dieAudio;
    
    private Rigidbody2D rb;
    private Coroutine splashCoroutine;
    /// <summary>
    /// Captured in Awake and used as the spawn point on every level change.
    /// </summary>
    private Vector3 _startPosition;
    private bool _wasPlayerRestarted;


    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        _startPosition = transform.position;
    }

    void Start()
    {
        if (LevelManager.Instance != null)
        {
            LevelManager.Instance.NextLevelStartedLoading += OnNextLevelStartedLoading;
            LevelManager.Instance.NextLevelLoaded += OnNextLevelLoaded;
        }
    }

    void OnDestroy()
    {
        if (LevelManager.Instance != null)
        {
            LevelManager.Instance.NextLevelStartedLoading -= OnNextLevelStartedLoading;
            LevelManager.Instance.NextLevelLoaded -= OnNextLevelLoaded;
        }
    }

    public void BoostAfterDeath()
    {
        rb.velocity = Vector2.zero;

        // Collisions with the start platform are ignored for one second, letting the
        // double-strength jump rise through it instead of bouncing off.
        Physics2D.IgnoreCollision(_startPlatform, GetComponent<Collider2D>(), true);
        rb.AddForce(Vector2.up * _bounceForce * 2, ForceMode2D.Impulse);
        StartCoroutine(StopIgnoringStartPlatform());
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Guards against a collision with no contact data before contacts[0] is read.
        if (collision == null || collision.contacts == null || collision.contacts.Length == 0)
        {
            return;
        }

        // Only one splash runs at a time, and further hits during it are ignored.
        if (splashCoroutine == null)
        {
            // Only contacts whose normal points at least slightly upward, such as landing on a
            // floor, start a splash. Walls and ceilings do not.
            if (collision.contacts[0].normal.y > 0.1f)
            {
                splashCoroutine = StartCoroutine(SplashPlayer(collision.contacts[0]));
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Finish"))
        {
            // Clears the drawn stroke and platform collider before the popup appears.
            _platformInput.ResetPlatform();
            _dieAudio.PlaySound();
            PlatformIntersitial.PlayerFallen();
        }
    }

    private IEnumerator StopIgnoringStartPlatform()
    {
        yield return new WaitForSeconds(1);

        Physics2D.IgnoreCollision(_startPlatform, GetComponent<Collider2D>(), false);
    }

    private IEnumerator SplashPlayer(ContactPoint2D collision)
    {
        // Saved so that gravity can be restored after the pause in midair.
        var gravity = rb.gravityScale;

        // Turns the body so that its up axis matches the surface normal.
        transform.rotation = Quaternion.LookRotation(Vector3.forward, collision.normal);

        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
        rb.gravityScale = 0;
        _playerEyes.SwapEyes();
        _fallAudio.PlaySound();

        if (_slimeAnimator != null)
        {
            _slimeAnimator.Play("SplashPlayer");
        }

        if (_splashParticles != null)
        {
            _splashParticles.Play();
        }


        // Scaled time, so the splash holds while the game is paused.
        yield return new WaitForSeconds(0.25f);

        rb.gravityScale = gravity;

        if (!_wasPlayerRestarted)
        {
            // rotation.z is the quaternion's z component. For a 90-degree tilt it is about 0.707,
            // giving a torque of about 17.7.
            rb.AddTorque(Mathf.Clamp(transform.rotation.z, -45f, 45f) * 25);
            rb.AddForce(collision.normal * _bounceForce, ForceMode2D.Impulse);
        }

        _playerEyes.SwapEyes();
        // Cleared here so that a splash which overlapped a restart does not suppress later pushes.
        _wasPlayerRestarted = false;
        splashCoroutine = null;
    }


    private void OnNextLevelStartedLoading()
    {
        // The hidden animator object also tells OnNextLevelLoaded that a reset is pending.
        _slimeAnimator.gameObject.SetActive(false);
        transform.position = _startPosition;
        rb.velocity = Vector2.zero;
        // Kinematic keeps gravity and collisions from moving the body until the level is loaded.
        rb.isKinematic = true;
        _wasPlayerRestarted = true;
    }

    private void OnNextLevelLoaded()
    {
        // Returns early when the animator object is already active, so the relaunch runs only
        // after a start-of-loading call hid it.
        if (_slimeAnimator.gameObject.activeInHierarchy)
        {
            return;
        }

        _slimeAnimator.gameObject.SetActive(true);
        rb.isKinematic = false;
        rb.velocity = Vector2.zero;
        
        // Half the bounce force gives a small hop into the new level.
        rb.AddForce(Vector2.up * _bounceForce * 0.5f, ForceMode2D.Impulse);

        // A running splash clears the flag itself after skipping its push; otherwise the flag is
        // cleared here.
        if (splashCoroutine == null)
        {
            _wasPlayerRestarted = false;
        }
    }
}
