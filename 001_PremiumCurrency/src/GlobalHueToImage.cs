/*
 * Takes its starting color from an Image and writes each hue-shifted result back to that Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalHueToImage : RecolorListener {
  [SerializeField] private Image image;

  private void Awake() {
    if (image != null)
      color = image.color;
  }

  protected override void HueChangeComplete() {
    base.HueChangeComplete();

    if (image != null)
      image.color = color;
  }
}
