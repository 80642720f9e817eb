/*
 * Fires every rocket held under the pool transform from one spawn point in an evenly spaced fan,
 * one rocket per short delay, and ignores new requests until the running volley has finished.
 */
using System.Collections;
using SpaceFly;
using UnityEngine;

public class RageRocketsLauncher : MonoBehaviour
{
    [SerializeField]
    private Transform RageRocketsPool;

    [SerializeField]
    private Transform Spawn;

    private bool isCoroutineActive;

    public void LaunchRageRockets()
    {
        if (!isCoroutineActive)
        {
            isCoroutineActive = true;
            StartCoroutine(ActivateRageRockets(0.02f));
        }
    }
    
    public IEnumerator ActivateRageRockets(float delay)
    {
        // Angles are spread evenly around a full circle: with 12 child rockets the step is 30, so
        // they leave at 0, 30, up to 330 degrees, 0.02 s apart.
        float angleDelta = 360f / RageRocketsPool.childCount;
        float currentAngle = 0f;
        AudioController.PlaySound("vilet_raket_1", AudioController.StreamGroup.FX);

        for (int i = 0; i < RageRocketsPool.childCount; i++)
        {
            RageRocketsPool.GetChild(i).GetComponent<RageRocketController>().ActivateLinear(Spawn.position, currentAngle);
            currentAngle += angleDelta;
            yield return new WaitForSeconds(delay);
        }
        isCoroutineActive = false;
    }
}
