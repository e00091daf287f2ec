/*
 * Base class for objects tinted by a global hue. It subscribes in Start and applies the current
 * hue at once, replacing only the hue of color and keeping saturation, value and alpha, then calls
 * HueChangeComplete.
 */
using UnityEngine;

public class RecolorListener : MonoBehaviour {
  protected Color color;

  protected virtual void Start() {
    if (GlobalRecolor.Instance != null) {
      GlobalRecolor.Instance.HueChanged += OnHueChanged;

      OnHueChanged(GlobalRecolor.Instance.GlobalHue);
    }
  }

  protected virtual void OnDestroy() {
    if (GlobalRecolor.Instance != null)
      GlobalRecolor.Instance.HueChanged -= OnHueChanged;
  }

  protected virtual void HueChangeComplete() { }

  private void OnHueChanged(float hue) {
    float h, s, v;
    Color.RGBToHSV(color, out h, out s, out v);
    float a = color.a;

    color = Color.HSVToRGB(hue, s, v);
    color.a = a;

    HueChangeComplete();
  }
}
