/*
 * Drifts the backdrop horizontally. It starts at x = 6, and every 40 seconds a 5-second tween
 * moves it 14 units, first left and then right, so it alternates between 6 and -8.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace SpaceShooter
{
	public class SpaceShooterBackgroundController : MonoBehaviour
	{
		private float timer;
		private bool even;
		private float changeBackgroundDirectionTime = 5f;
		private float deltaX = 14f;

		private void Start()
		{
			transform.position = new Vector3(6, 0, 0);
			StartCoroutine(HandleBackgroundPosition());
		}

		void Update ()
		{
			timer += Time.deltaTime;
		}

		private IEnumerator HandleBackgroundPosition()
		{
			yield return new WaitForSeconds(40);
			var pos = transform.position;
			if (!even)
			{
				transform.DOMove(new Vector3(pos.x - deltaX, pos.y, pos.z), changeBackgroundDirectionTime);
			}
			else
			{
				transform.DOMove(new Vector3(pos.x + deltaX, pos.y, pos.z), changeBackgroundDirectionTime);
			}
			even = !even;
			// The coroutine re-launches itself to repeat the cycle indefinitely.
			StartCoroutine(HandleBackgroundPosition());
		}

	}
}
