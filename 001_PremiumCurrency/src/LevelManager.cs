/*
 * Singleton that generates, saves, shows and advances procedural levels. Awake restores the level
 * number and the saved layout, and generates a layout only if none was stored. LoadNextLevel
 * regenerates the layout, resets PLATFORMS and moves the finished level's objects under the
 * old-level parent. It then runs a coroutine that spawns the new level, animates the camera and
 * the start portal, and raises the two events around it. ReloadLevel cancels that coroutine and
 * rebuilds the current layout at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

public class LevelManager : MonoBehaviour {
  private static LevelManager instance;
  public static LevelManager Instance {
    get {
      if (instance == null) instance = FindObjectOfType<LevelManager>();
      return instance;
    }
  }

  private int _levelNumber;
  /// <summary>
  /// Setting it also updates the UI label and saves the number, so _levelText must be assigned
  /// before Awake runs.
  /// </summary>
  public int LevelNumber {
    get { return _levelNumber; }
    private set {
      _levelNumber = value;
      _levelText.text = _levelNumber.ToString();
      PlayerPrefs.SetInt("LEVEL_NUMBER", _levelNumber);
    }
  }

  [SerializeField] private AnimationCurve _diamondsPerLevel;
  [SerializeField] private AnimationCurve _distancePerLevel;
  [SerializeField] private Text _levelText;
  [SerializeField] private Transform _levelElementsParent;
  [SerializeField] private Transform _oldLevelElementsParent;
  [SerializeField] private Transform _startPositionObject;
  [SerializeField] private Portal _startGamePortal;

  [Header("Prefabs")]
  [SerializeField] private Portal _endPortalPrefab;
  [SerializeField] private Diamond _diamondPrefab;

  private LevelData _currentLevel;
  private float _cameraBorder;
  private Portal _currentEndLevel;

  public event Action NextLevelStartedLoading;
  public event Action NextLevelLoaded;

  private void Awake() {
    Application.targetFrameRate = 120;
    // A second manager destroys its own object and stops, so the first one stays the instance.
    if (instance != null && instance != this) {
      Destroy(gameObject);
      return;
    }
    instance = this;

    LevelNumber = PlayerPrefs.GetInt("LEVEL_NUMBER", 1);
    // Set before a first level is generated, which places the portal and diamonds by it.
    _cameraBorder = CameraAdjustManager.Instance.MainCamera.ViewportToWorldPoint(Vector2.one).x;
    _currentLevel = LevelData.LoadLevel();
    if (_currentLevel == null) GenerateLevel();
  }

  private void OnDestroy() {
    if (instance == this) instance = null;
  }

  private void GenerateLevel() {
    // The curve value sets both the portal height and its horizontal spread: a value of 10 gives a
    // random X in [-7.5, 7.5], then clamped to ±2 × _cameraBorder.
    float levelEndY = _distancePerLevel.Evaluate(_levelNumber);

    _currentLevel = new LevelData 
    {
      EndPosition = new Vector2(
        Mathf.Clamp(UnityEngine.Random.Range(-levelEndY * 0.75f, levelEndY * 0.75f), -_cameraBorder * 2f,
                    _cameraBorder * 2f),
        levelEndY),
      DiamondPositions = new List<Vector2>()
    };

    // The integer Random.Range excludes 2, so the count is the curve value -1, +0 or +1.
    int diamondCount =
        (int)_diamondsPerLevel.Evaluate(_levelNumber) + UnityEngine.Random.Range(-1, 2);
    int count = 0;
    for (int i = 0; i < diamondCount; i++) {
      count = 0;
      Vector2 pos = GetRandomCoinPosition(Vector2.zero, _currentLevel.EndPosition);
      // Retries any spot closer than 0.5 to an existing diamond; after 17 retries the last spot is
      // kept even if it overlaps.
      while (_currentLevel.DiamondPositions.Exists(a => (a - pos).magnitude < 0.5f)) {
        pos = GetRandomCoinPosition(Vector2.zero, _currentLevel.EndPosition);
        count++;
        if (count > 16) break;
      }
      _currentLevel.DiamondPositions.Add(pos);
    }
    LevelData.SaveLevel(_currentLevel);
  }

  public void DisplayGeneratedLevel() {
    _currentEndLevel = Instantiate(_endPortalPrefab, _currentLevel.EndPosition, Quaternion.identity,
                                   _levelElementsParent);

    for (int i = 0; i < _currentLevel.DiamondPositions.Count; i++) {
      Instantiate(_diamondPrefab, _currentLevel.DiamondPositions[i], Quaternion.identity,
                  _levelElementsParent);
    }
  }

  public void AdjustCameraToLevel() {
    CameraAdjustManager.Instance.AdjustFieldOfView(
        Vector2.zero, _currentLevel.EndPosition);
  }

  public void LoadNextLevel() {
    LevelNumber++;
    GlobalRecolor.ColorStep();
    GenerateLevel();

    // Subtracting the current value sets PLATFORMS to zero before granting the new allowance; an
    // end height of 12.7 gives (int)12.7 + 4 = 16.
    PremiumCurrency.CurrencyManager.DecrementCurrency("PLATFORMS",
        PremiumCurrency.CurrencyManager.GetCurrencyValue("PLATFORMS"));
    PremiumCurrency.CurrencyManager.IncrementCurrency("PLATFORMS",
                                                      (int)_currentLevel.EndPosition.y + 4);
    PremiumCurrency.CurrencyManager.Save();

    MoveChildren(_levelElementsParent, _oldLevelElementsParent);

    Transform startPos = Instantiate(_startPositionObject);
    startPos.parent = _oldLevelElementsParent;

    _nextLevelLoading = StartCoroutine(NextLevelLoading());
  }

  public void ReloadLevel() {
    PremiumCurrency.CurrencyManager.CurrencyConfig.Initialize();

    // Stops a running transition so its later steps, including NextLevelLoaded, do not fire after
    // this rebuild.
    if (_nextLevelLoading != null) {
      StopCoroutine(_nextLevelLoading);
      _nextLevelLoading = null;
    }
    ClearLevel();
    DisplayGeneratedLevel();

    OnNextLevelStartedLoading();
    OnNextLevelLoaded();
  }

  public void ClearLevel() {
    ClearLevel(_levelElementsParent);
    ClearLevel(_oldLevelElementsParent);
  }

  private Coroutine _nextLevelLoading;
  private IEnumerator NextLevelLoading() {
    // Captured before DisplayGeneratedLevel replaces _currentEndLevel, so the camera animation
    // gets the portal that was just reached.
    Portal currentPortal = _currentEndLevel;

    OnNextLevelStartedLoading();
    DisplayGeneratedLevel();

    yield return CameraAdjustManager.Instance.AnimateCamera(
        _oldLevelElementsParent, Vector2.zero, _currentLevel.EndPosition, currentPortal);

    yield return SkinIntersitial.SkinChecking();

    yield return _startGamePortal.RotatePortalOnEnter();

    OnNextLevelLoaded();

    yield return _startGamePortal.ClosePortalOnEnter();

    _nextLevelLoading = null;
  }

  public void OnNextLevelStartedLoading() {
    if (NextLevelStartedLoading != null) NextLevelStartedLoading();
  }
  public void OnNextLevelLoaded() {
    if (NextLevelLoaded != null) NextLevelLoaded();
  }

  public void MoveChildren(Transform from, Transform to) {
    // Reparenting removes the child from 'from', so index 0 always points at the next remaining
    // child.
    while (from.childCount > 0) {
      from.GetChild(0).parent = to;
    }
  }

  public void ClearLevel(Transform parent) {
    // Destroy takes effect only at the end of the frame, so the children stay in place and
    // indexing by i stays valid.
    int childCount = parent.childCount;
    for (int i = 0; i < childCount; i++) {
      Destroy(parent.GetChild(i).gameObject);
    }
  }

  private Vector2 GetRandomCoinPosition(Vector2 bottom, Vector2 top) {
    // X is centered between the two points with an offset of up to half-width minus 0.5; Y ignores
    // bottom. With _cameraBorder 3 and top (4, 10), x falls in [-0.5, 4.5] and y in [0.5, 9.5].
    return new Vector2(
        (bottom.x + top.x) / 2f + UnityEngine.Random.Range(-_cameraBorder + 0.5f,
                                                         _cameraBorder - 0.5f),
        UnityEngine.Random.Range(0.5f, top.y - 0.5f));
  }
}
