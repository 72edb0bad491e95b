/*
 * Waits 121 frames, then asks Unity to destroy its object two seconds later.
 */
using UnityEngine;

public class LaserBlast : MonoBehaviour
{
    private int count = 120;

    void Update()
    {
        if (count >= 0)
        {
            count--;
        }
        else
        {
            Destroy(gameObject, 2.0f);
        }
    }
}
