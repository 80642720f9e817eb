/*
 * Flies a mining effect from a start point toward a target crystal each frame, then pulses the
 * target's scale with DOTween and hides itself on arrival.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace SpaceMap
{
    public class MiningSatelateEffect : MonoBehaviour
    {

        public Transform endCrystall; 

        public void Activate(Vector3 startPosition)
        {
            gameObject.SetActive(true);
            transform.position = startPosition;
            StartCoroutine(Move());
        }

        IEnumerator Move()
        {
            while (true)
            {
                // Arrival counts within about 1.22 units (squared distance 1.5), so the loop ends
                // before the target is reached exactly.
                if ((transform.position - endCrystall.position).sqrMagnitude <= 1.5f)
                {
                    endCrystall.DOPunchScale(Vector3.one * 1.5f, 1f, 2, 1f);
                    gameObject.SetActive(false);
                    break;
                }

                transform.position = Vector3.MoveTowards(transform.position, endCrystall.position,
                    Time.deltaTime);
                yield return null;
            }
        }
    }
}
