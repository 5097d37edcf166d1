/*
 * Shows or hides every object in wallsSide together through one shared loop.
 */
using UnityEngine;

public class TopFloor : MonoBehaviour
{
    public GameObject[] wallsSide;

    public void ShowWallsSide()
    {
        WallsSideActivate(true);
    }

    public void HideWallsSide()
    {
        WallsSideActivate(false);
    }

    void WallsSideActivate(bool state)
    {
        for (int i = 0; i < wallsSide.Length; ++i)
        {
            wallsSide[i].SetActive(state);
        }
    }
}
