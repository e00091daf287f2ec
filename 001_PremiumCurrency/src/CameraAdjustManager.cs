using System.Collections;
using UnityEngine;

#pragma warning disable 0649

/// <summary>
/// Frames the orthographic camera on a level: from its bottom to its top, and the width the level
/// uses (the menu view's width around both ends), with a margin. The camera is placed by its local
/// position, so a shake of its parent does not move the framing. The fall triggers follow each
/// change of the camera.
/// </summary>
public class CameraAdjustManager : MonoBehaviour {
  private static CameraAdjustManager instance;
  public static CameraAdjustManager Instance {
    get {
      if (instance == null) instance = FindObjectOfType<CameraAdjustManager>();
      return instance;
    }
  }

  [SerializeField] private Camera _mainCamera;
  [SerializeField] private PlaceColliders _placeColliders;
  [SerializeField] private float _margin = 1f;
  [SerializeField] private float _animationTime = 1f;

  private Vector3 _menuPosition;
  private float _menuSize;

  public Camera MainCamera {
    get { return _mainCamera; }
  }

  private void Awake() {
    _menuPosition = _mainCamera.transform.localPosition;
    _menuSize = _mainCamera.orthographicSize;
  }

  public void AdjustFieldOfView(Vector2 bottom, Vector2 top) {
    Vector3 position;
    float size;
    GetFraming(bottom, top, out position, out size);
    SetCamera(position, size);
  }

  /// <summary>
  /// Closes the reached portal and, over _animationTime, moves the old level so that the portal
  /// arrives at bottom, the new level's start, while the camera eases to the new level's framing.
  /// </summary>
  public IEnumerator AnimateCamera(Transform oldLevelParent, Vector2 bottom, Vector2 top, Portal reachedPortal) {
    StartCoroutine(reachedPortal.RotatePortalOnFinish());

    Vector3 parentStart = oldLevelParent.position;
    Vector2 shift = bottom - (Vector2) reachedPortal.transform.position;
    Vector3 parentEnd = parentStart + new Vector3(shift.x, shift.y, 0f);
    Vector3 cameraStart = _mainCamera.transform.localPosition;
    float sizeStart = _mainCamera.orthographicSize;
    Vector3 cameraEnd;
    float sizeEnd;
    GetFraming(bottom, top, out cameraEnd, out sizeEnd);

    for (float t = 0f; t < _animationTime; t += Time.deltaTime) {
      float k = Mathf.SmoothStep(0f, 1f, t / _animationTime);
      oldLevelParent.position = Vector3.Lerp(parentStart, parentEnd, k);
      SetCamera(Vector3.Lerp(cameraStart, cameraEnd, k), Mathf.Lerp(sizeStart, sizeEnd, k));
      yield return null;
    }

    oldLevelParent.position = parentEnd;
    SetCamera(cameraEnd, sizeEnd);
  }

  /// <summary>
  /// Back to the framing the camera had at Awake, the menu view.
  /// </summary>
  public void ResetCamera() {
    SetCamera(_menuPosition, _menuSize);
  }

  private void GetFraming(Vector2 bottom, Vector2 top, out Vector3 position, out float size) {
    float halfWidth = _menuSize * _mainCamera.aspect;
    float width = Mathf.Abs(top.x - bottom.x) + halfWidth * 2f;
    float height = Mathf.Abs(top.y - bottom.y) + _margin * 2f;
    size = Mathf.Max(height / 2f, width / (2f * _mainCamera.aspect));
    position = new Vector3((bottom.x + top.x) / 2f, (bottom.y + top.y) / 2f, _menuPosition.z);
  }

  private void SetCamera(Vector3 position, float size) {
    _mainCamera.transform.localPosition = position;
    _mainCamera.orthographicSize = size;
    _placeColliders.Adjust();
  }
}
