/*
 * Lets the player draw one platform per touch, spending one PLATFORMS for each. While a touch is
 * held, a repeating call samples the pointer every 0.012 seconds and adds points that are far
 * enough apart, until the stroke reaches its maximum length. On release the preview line is
 * cleared, and the stroke is copied to a solid line and given a thin polygon collider. Drawing is
 * refused when no platforms remain, and is blocked between the start and end of level loading,
 * which also clears the platform.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwipePlatform : MonoBehaviour
{
    [SerializeField]
    private Camera _drawCamera;
    [SerializeField]
    private float _thresholdMagnitude;
    [SerializeField]
    private LineRenderer _lineRenderer;
    [SerializeField]
    private LineRenderer _lineRendererSolid;
    [SerializeField]
    private PolygonCollider2D _colliderObject;
    [SerializeField]
    private CameraShake _shake;
    [SerializeField]
    private ParticleSystem _drawParticles;

    [SerializeField]
    private float _maxLength = 5;

    private List<Vector3> _points;
    private bool _isDrawing;
    private float _length;
    private bool _isMidLevel;


    void Awake()
    {
        _points = null;
        _isDrawing = false;
        _length = 0;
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

    void Update()
    {
        if (_isMidLevel)
        {
            return;
        }

        if (Input.touchCount <= 0)
        {
            return;
        }

        // Only the first touch is read: its Began phase starts a stroke and its Ended phase
        // finishes it.
        if (Input.touches[0].phase == TouchPhase.Began)
        {
            BeginDraw();
        }

        if (Input.touches[0].phase == TouchPhase.Ended)
        {
            EndDraw();
        }
    }

    private void BeginDraw()
    {
        // With no platforms left no stroke starts, and the later EndDraw returns early because
        // _isDrawing stays false.
        if (PremiumCurrency.CurrencyManager.GetCurrencyValue("PLATFORMS") <= 0)
        {
            return;
        }

        _drawParticles.Play();
        _length = 0;
        _points = null;
        _isDrawing = true;
        // TryAddPoint is found by name, so renaming that method would stop drawing.
        InvokeRepeating("TryAddPoint", 0, 0.012f);
    }

    private void EndDraw()
    {
        if (!_isDrawing)
        {
            return;
        }

        // The preview line goes away whether or not the stroke becomes a platform.
        _lineRenderer.positionCount = 0;
        _drawParticles.Stop();
        _isDrawing = false;
        CancelInvoke();

        // Strokes of two points or fewer are dropped at no cost, and the previous platform stays.
        if (_points == null || _points.Count <= 2)
        {
            return;
        }

        _shake.Shake();

        // Each new platform replaces the previous one, because path 0 is overwritten.
        ClearColliders();

        _lineRendererSolid.positionCount = _points.Count;
        _lineRendererSolid.SetPositions(_points.ToArray());
        AttachColliders();
        // The charge is taken only after a platform is built.
        PremiumCurrency.CurrencyManager.DecrementCurrency("PLATFORMS", 1);
    }

    private void TryAddPoint()
    {
        var position = GetWorldPosition();
        // The particles follow the pointer even when the sample is too close to be added.
        _drawParticles.transform.position = position;

        // The first sample only starts the stroke and adds no length.
        if (_points == null || _points.Count == 0)
        {
            _points = new List<Vector3>() { position };
            return;
        }

        var point = _points[_points.Count - 1];
        var magnitude = (position - (Vector2) point).magnitude;
        // Samples closer than _thresholdMagnitude to the last point are skipped, which thins the
        // stroke.
        if (magnitude < _thresholdMagnitude)
        {
            return;
        }

        if (_length + magnitude >= _maxLength)
        {
            // Trims the last segment so that the stroke ends at _maxLength. With length 4.5, a
            // maximum of 5 and a 2-unit step, the factor is 0.5 / 2 = 0.25, so the point lands 0.5
            // units out.
            position = (Vector2) point + ((position - (Vector2) point) * ((_maxLength - _length) / magnitude));
        }

        _points.Add(position);
        _lineRenderer.positionCount = _points.Count;
        _lineRenderer.SetPositions(_points.ToArray());
        // Adds the untrimmed distance, so after a trim the total is at least _maxLength and the
        // stroke ends below.
        _length += magnitude;

        if (_length >= _maxLength)
        {
            EndDraw();
        }
    }

    private void AttachColliders()
    {

        // Builds one closed outline, with one side forward from index 0 and the opposite side
        // backward from the last index. For 3 points the 6 vertices run 0,1,2 on one side and
        // 3,4,5 back on the other, giving a strip 0.1 units wide.
        var pointsCount = _points.Count * 2;
        var points = new Vector2[pointsCount];

        for (var i = 1; i < _points.Count; i++)
        {
            var dir = ((Vector2) (_points[i] - _points[i - 1])).normalized;
            // Offsets of 0.05 on each side of the segment. Interior points are written twice, and
            // the later segment's direction wins.
            var normal = new Vector2(-dir.y, dir.x) * 0.05f;
            var normalReversed = new Vector2(dir.y, -dir.x) * 0.05f;

            points[i - 1] = (Vector2) _points[i - 1] + normal;
            points[pointsCount - 1 - (i - 1)] = (Vector2) _points[i - 1] + normalReversed;

            points[i] = (Vector2) _points[i] + normal;
            points[pointsCount - 1 - i] = (Vector2) _points[i] + normalReversed;

        }

        _colliderObject.SetPath(0, points);

    }

    private void ClearColliders()
    {

        _colliderObject.SetPath(0, null);

    }

    /// <summary>
    /// Used both on a fall and on level loading. It drops the stroke in progress and the built
    /// platform without refunding or charging.
    /// </summary>
    public void ResetPlatform()
    {
        _isDrawing = false;
        CancelInvoke();
        ClearColliders();
        _lineRenderer.positionCount = 0;
        _lineRendererSolid.positionCount = 0;
        _drawParticles.Stop();
        _length = 0;
        _points = null;
    }

    private void OnNextLevelStartedLoading()
    {
        ResetPlatform();
        // Set after the reset so that Update ignores touches until the level is loaded.
        _isMidLevel = true;
    }

    private void OnNextLevelLoaded()
    {
        _isMidLevel = false;
    }

    private Vector2 GetWorldPosition()
    {
        // Uses Input.mousePosition rather than the touch position, relying on Unity simulating the
        // mouse from touches by default.
        return _drawCamera.ScreenToWorldPoint(Input.mousePosition);
    }
}
