/*
 * Moves the background back and forth along x. The starting point is x = 4. Every 40 seconds a
 * 5-second tween moves it by deltaX (13), first left and then right, so it alternates between 4
 * and -9.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace SpaceShooter
{
	public class BackgroundLevel3Controller : MonoBehaviour
	{
		private float timer;
		private bool even;
		private float changeBackgroundDirectionTime = 5f;
		private float deltaX = 13f;

		// Use this for initialization
		private void Start()
		{
			transform.position = new Vector3(4, 0, 0);
			StartCoroutine(HandleBackgroundPosition());
		}

		// Update is called once per frame
		void Update()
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
			// Flipping the flag makes each shift undo the previous one.
			even = !even;
			StartCoroutine(HandleBackgroundPosition());
		}
	}
}
