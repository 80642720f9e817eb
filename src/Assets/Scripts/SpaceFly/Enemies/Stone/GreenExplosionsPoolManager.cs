/*
 * Pools green explosion particle objects under a static Instance, which is set in Awake and
 * cleared in OnDestroy. Start moves every child into the inactive list. ActivateExplosion places
 * the first inactive explosion, plays it and returns it after 2 s. If every explosion is playing,
 * the pool grows by cloning one.
 */
using System.Collections.Generic;
using DG.Tweening;

using SpaceFly;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace SpaceFly
{
	public class GreenExplosionsPoolManager : MonoBehaviour
	{
		private List<Transform> activeExplosions;
		private List<Transform> inactiveExplosions;
		public static GreenExplosionsPoolManager Instance;
		
		private void OnDestroy()
		{
			Instance = null;
		}
		
		void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// The lists exist only after Start, so calls that arrive before this Start runs find them
		/// null.
		/// </summary>
		void Start()
		{
			activeExplosions = new List<Transform>();
			inactiveExplosions = new List<Transform>();
			foreach (Transform exploion in transform)
			{
				inactiveExplosions.Add(exploion);
			}
		}

		public void ActivateExplosion(Vector2 asteroidDestroyPoint)
		{
			// The pool grows only when every explosion is playing. The clone is copied from the
			// oldest active one, parented here and kept inactive until it is used below.
			if(inactiveExplosions.Count == 0)
			{
				GameObject explosionObj = Instantiate(activeExplosions[0].gameObject, Vector3.zero, Quaternion.identity);
				explosionObj.SetActive(false);
				explosionObj.transform.SetParent(transform);
				inactiveExplosions.Add(explosionObj.transform);
			}
			
			if(inactiveExplosions.Count == 0)
			{
				GameObject explosionObj = Instantiate(activeExplosions[0].gameObject, Vector3.zero, Quaternion.identity);
				explosionObj.SetActive(false);
				explosionObj.transform.SetParent(transform);
				inactiveExplosions.Add(explosionObj.transform);
			}
			
			if (inactiveExplosions.Count > 0)
			{
				Transform explosion = inactiveExplosions[0];
				activeExplosions.Add(explosion);
				inactiveExplosions.Remove(explosion);
				explosion.transform.position = asteroidDestroyPoint;
				explosion.gameObject.SetActive(true);
				
				explosion.GetComponent<ParticleSystem>().Play();
				
				StartCoroutine(WaitAndDeactivateExplosion(explosion));
			}
		}
		
		private IEnumerator WaitAndDeactivateExplosion(Transform explosion)
		{
			// Each explosion is reclaimed 2 s after it starts, whether or not its particles have
			// finished.
			yield return new WaitForSeconds(2);
			DeactivateExplosion(explosion);
		}
		
		public void DeactivateExplosion(Transform explosion)
		{
			activeExplosions.Remove(explosion);
			inactiveExplosions.Add(explosion);
			explosion.gameObject.SetActive(false);
		}
	}
}
