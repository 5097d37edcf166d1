/*
 * Each frame, enlarges a shop item and moves it forward as it nears a center transform, returning
 * it to its original position and unit scale once it is far away.
 */
using UnityEngine;

public class ShopCharacter : MonoBehaviour {
    [SerializeField]
    private Transform _center;

    void Start()
    {
        _originPosition = transform.localPosition;
    }

    private Vector3 _originPosition;
    [SerializeField]
    private float _scaleOffset = 75.0f;

    [SerializeField]
    private float _frontOffset = 100.0f;

    void Update()
    {
        if( _center != null )
        {
            // The distance is this object's x offset in the center's local space, measured against
            // the center's own local x.
            var distance = Mathf.Abs(_center.InverseTransformPoint(transform.position).x - _center.localPosition.x);
            // Example: with _scaleOffset 75 and distance 30, scale is 0.4. The item then moves 60
            // units toward negative z (0.6 × 100) and grows to 1.6.
            var scale = distance / _scaleOffset;

            // 1 and beyond falls back to the origin and scale 1.
            if( scale >= 0.0f && scale < 1.0f)
            {
                transform.localPosition = _originPosition + new Vector3(0.0f, 0.0f, -Mathf.Lerp(0.0f, _frontOffset, 1.0f - scale));
                transform.localScale = Vector3.one * Mathf.Lerp(1.0f, 2.0f, 1.0f - scale);
            }
            else 
            {
                transform.localPosition = _originPosition;
                transform.localScale = Vector3.one;
            }
        }
    }
}
