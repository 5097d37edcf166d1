/*
 * Scrolls the material's main texture by adding rate times frame time to an accumulated offset
 * every frame.
 */
using UnityEngine;

public class UVScroll : MonoBehaviour
{
    public Material mat;
    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
    Vector2 uvOffset = Vector2.zero;

    void Update() 
    {
        uvOffset += uvAnimationRate * Time.deltaTime;
        mat.mainTextureOffset = uvOffset;
    }
}
