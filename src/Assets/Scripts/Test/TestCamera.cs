/*
 * UI buttons call More and Less to grow or shrink the main camera's orthographic size by 0.25, and
 * the new size is shown in a text field.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestCamera : MonoBehaviour
{
    public Text sizeCameraText;

    Camera maincamera;
    void Start()
    {
        maincamera = Camera.main;
    }

    public void More()
    {
        maincamera.orthographicSize += 0.25f;
        sizeCameraText.text = maincamera.orthographicSize.ToString();
    }

    public void Less()
    {
        maincamera.orthographicSize -= 0.25f;
        sizeCameraText.text = maincamera.orthographicSize.ToString();
    }
}
