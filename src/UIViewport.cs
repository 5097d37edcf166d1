using UnityEngine;

/// <summary>
/// Attaching this script to a camera makes it possible to parent some widgets to it, such as anchors.
/// If you want the widgets attached to UIViewport to be scaled or moved, parent them to UIViewport.target.
/// That way parent can be scaled or moved on the fly without affecting the widgets themselves.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
    /// <summary>
    /// The screen rect is computed from where topLeft and bottomRight appear in this camera.
    /// </summary>
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    Camera mCam;

    void Start ()
    {
        mCam = GetComponent<Camera>();
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate ()
    {
        if (topLeft != null && bottomRight != null)
        {
            if (topLeft.gameObject.activeInHierarchy)
            {
                Vector3 min = sourceCamera.WorldToScreenPoint(topLeft.position);
                Vector3 max = sourceCamera.WorldToScreenPoint(bottomRight.position);
                // This converts screen points to viewport 0..1, and bottomRight sets the bottom
                // edge. On 1000x500, corners (100,400) and (300,100) give (0.1, 0.2, 0.2, 0.6).
                Rect rect = new Rect(min.x / Screen.width, max.y / Screen.height, (max.x - min.x) / Screen.width, (min.y - max.y) / Screen.height);
                // With fullSize 1 and height 0.6, size is 0.6.
                float size = fullSize * rect.height;

                if (rect != mCam.rect) mCam.rect = rect;
                if (mCam.orthographicSize != size) mCam.orthographicSize = size;
                mCam.enabled = true;
            }
            else
            {
                mCam.enabled = false;
            }
        }
    }
}
