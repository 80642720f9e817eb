/*
 * World-space y of the main camera's bottom and top viewport edges, computed from Camera.main on
 * every read.
 */
using UnityEngine;

public static class GetScreen
{
    public static float bottom
    {
        get { return Camera.main.ViewportToWorldPoint(Vector3.zero).y; }
    }

    public static float top
    {
        get { return Camera.main.ViewportToWorldPoint(Vector3.one).y; }
    }
}
