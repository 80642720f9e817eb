/*
 * A pooled loot pickup. Start moves its child mesh renderers to the "Bonuses" sorting layer.
 * Activate enables it, shrinks generalObject to 0.1 of its scale, tweens it back over 1 s with
 * DOTween, and starts an endless bobbing coroutine. A trigger from an object tagged "Player" hands
 * the loot to the UI loot controller and hides the pickup. IsNowAlive is simply whether the object
 * is active.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class DropPackage : MonoBehaviour, IElementInPool, INowAliveHandler
    {
        public LootController.DropType dropType;
        public int value;
        /// <summary>
        /// Zero means the drop always gives value. Otherwise the amount is random from value up to
        /// endValue.
        /// </summary>
        public int endValue;

        public Transform generalObject;

        void Start()
        {
            var meshRenderers = GetComponentsInChildren<MeshRenderer>();
            foreach (var item in meshRenderers)
            {
                item.sortingLayerName = "Bonuses";
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag("Player"))
            {
                if (endValue == 0)
                    PlatformerUI.Instance.lootController.PickUpLoot(dropType, value);
                else
                {
                    // The integer Random.Range excludes its maximum. Example: value 5, endValue 10
                    // gives 5 to 9.
                    var dropValue = UnityEngine.Random.Range(value, endValue);
                    PlatformerUI.Instance.lootController.PickUpLoot(dropType, dropValue);
                }
                Deactivate();
            }
        }

        public bool IsNowAlive()
        {
            return gameObject.activeSelf;
        }

        public void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            gameObject.SetActive(true);

            // The target scale is read before shrinking, so the tween returns generalObject to the
            // scale it had on activation.
            var finalScale = generalObject.localScale;
            generalObject.localScale = Vector3.one * 0.1f;
            transform.position = spawnPosition;

            generalObject.DOScale(finalScale, 1);
            // The loop never ends by itself. Unity stops it when Deactivate disables the object.
            StartCoroutine(IdleAnimation());
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        public GameObject GetInstance()
        {
            return gameObject;
        }

        public string GetDistinctive()
        {
            // Returns the drop type name, so packages of one type share one string.
            return dropType.ToString();
        }

        IEnumerator IdleAnimation()
        {
            while (true)
            {
                var newPosition = generalObject.localPosition;
                // y swings 0 → 1 → 0 every 2 s, overwriting only the local height.
                newPosition.y = Mathf.PingPong(Time.time, 1);
                generalObject.localPosition = newPosition;
                yield return null;
            }

        }

        public void SetSpecificParams(object component)
        {

        }
    }
}
