// The game's own code (written for the port from its callers): the world-space edges of the main camera's view.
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
