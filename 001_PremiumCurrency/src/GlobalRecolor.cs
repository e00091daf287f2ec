/*
 * Holds one hue for the scene, which Instance finds lazily; the static ColorStep moves the hue on
 * and passes the new value to any HueChanged subscribers.
 */
using System;
using UnityEngine;

#pragma warning disable 0649

/// <summary>
/// The hue that the recolor listeners share; each step moves it on, wrapping at 1.
/// </summary>
public class GlobalRecolor : MonoBehaviour {
  private static GlobalRecolor instance;
  public static GlobalRecolor Instance {
    get {
      if (instance == null) instance = FindObjectOfType<GlobalRecolor>();
      return instance;
    }
  }

  [SerializeField] private float _startHue;
  [SerializeField] private float _hueStep = 0.1f;

  private float _globalHue;

  public event Action<float> HueChanged;

  public float GlobalHue {
    get { return _globalHue; }
  }

  private void Awake() {
    _globalHue = _startHue;
  }

  public static void ColorStep() {
    // With no GlobalRecolor in the scene the step changes nothing and raises nothing.
    if (Instance == null) return;
    // Example: hue 0.95 with step 0.1 gives 1.05 % 1 = 0.05.
    Instance._globalHue = (Instance._globalHue + Instance._hueStep) % 1f;
    if (Instance.HueChanged != null) Instance.HueChanged(Instance._globalHue);
  }
}
