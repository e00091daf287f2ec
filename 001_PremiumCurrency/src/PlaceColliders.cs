/*
 * Puts the three children just outside the camera view: 0.4 units past the left and right edges at
 * mid-height, and one unit below the bottom center.
 */
using UnityEngine;

#pragma warning disable 0649

public class PlaceColliders : MonoBehaviour {
  [SerializeField] private Camera _camera;

  public void Adjust() {
    if (_camera == null) return;

    transform.GetChild(0).position =
        _camera.ViewportToWorldPoint(Vector3.up * 0.5f) + Vector3.left * 0.4f;
    transform.GetChild(1).position =
        _camera.ViewportToWorldPoint(Vector3.up * 0.5f + Vector3.right) +
        Vector3.right * 0.4f;
    transform.GetChild(2).position = _camera.ViewportToWorldPoint(Vector3.right * 0.5f) +
                                     Vector3.down * 1f;
  }
}
