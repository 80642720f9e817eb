/*
 * Breaks a bomber into its listed parts, then restores it. Start records each part's local
 * position, scale and Euler rotation. Explode pushes each part with a small random impulse, plays
 * the part's child particles and shrinks it randomly. It also disables the bomber's controller and
 * collider and sets isRotate, which makes FixedUpdate spin the parts. Seven seconds later a
 * coroutine hides the bomber, re-enables both components, restores the recorded poses and clears
 * isRotate.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SpaceFly.Enemies.Bomber;

using UnityEngine;

namespace SpaceFly
{
	public class ExplodeSheep : MonoBehaviour
	{
		
		public List<GameObject> objShipParts;
		public ParticleSystem pExplode;
		public GameObject objExplode;
		
		private GameObject objThis;
		private bool isRotate;
		private float randSpeedRotation;
		
		
		private Vector3[] partsStartingLocalPositions;
		private Vector3[] partsStartingSize;
		private Vector3[] partsStartingRotation;
	
		
		/// <summary>
		/// The captured arrays are the reference poses the reset coroutine restores, so they must
		/// be taken before any Explode call.
		/// </summary>
		private bool activatedOnce = false;
		
		
		void Start()
		{
			// Degrees added per fixed step, from 0 to 1.5. For example, 1.2 with a 0.02 s fixed
			// step turns each part 60 degrees per second.
			randSpeedRotation = UnityEngine.Random.Range (0f, 1.5f);
			
			
			if(!activatedOnce)
			{
				partsStartingLocalPositions = new Vector3[objShipParts.Count];
				partsStartingSize = new Vector3[objShipParts.Count];
				partsStartingRotation = new Vector3[objShipParts.Count];
				
				
				for (int i = 0; i < objShipParts.Count; i++)
				{
					partsStartingLocalPositions[i] = objShipParts[i].transform.localPosition;
					partsStartingSize[i] = objShipParts[i].transform.localScale;
					partsStartingRotation[i] = objShipParts[i].transform.localEulerAngles;
				}
				activatedOnce = true;
			}
		}
		
		
		void FixedUpdate()
		{
			if(isRotate)
			{
				PartsRotation();
			}
		}
		
		
		private void PartsRotation()
		{
			// Multiplying onto transform.rotation from the right applies the turn about each
			// part's own left axis, not the world axis.
			Quaternion deltaRotation = Quaternion.AngleAxis(randSpeedRotation, Vector3.left);
			
			for(int i = 0; i < objShipParts.Count; i++)
			{
				if(objShipParts[i] != null)
				{
					objShipParts[i].transform.rotation *= deltaRotation;
				}
			}
		}
		
		
		public void Explode(GameObject bomber)
		{
			Debug.Log("Explode");
			DestroysShip();
			objExplode.transform.position = transform.position;
			pExplode.Play();
			isRotate = true;
			
			DifferentSize();
			
			bomber.GetComponent<BomberController>().enabled = false;
			bomber.GetComponent<PolygonCollider2D>().enabled = false;
			// The coroutine belongs to this component, so deactivating this object within the 7 s
			// stops it, and the bomber then keeps its controller and collider disabled.
			StartCoroutine(_ResetBomberAfterDelay(bomber, 7.0f));
		}
		
		private IEnumerator _ResetBomberAfterDelay(GameObject bomber, float delay)
		{
			yield return new WaitForSeconds(delay);

			bomber.SetActive(false);
			bomber.GetComponent<BomberController>().enabled = true;
			bomber.GetComponent<PolygonCollider2D>().enabled = true;
			// The loop bound comes from the arrays sized in Start, so objShipParts must not gain
			// entries after Start.
			for (int i = 0; i < partsStartingLocalPositions.Length; i++)
			{
				objShipParts[i].transform.localPosition = partsStartingLocalPositions[i];
				objShipParts[i].transform.localScale = partsStartingSize[i];
				objShipParts[i].transform.localEulerAngles = partsStartingRotation[i];
			}
			isRotate = false;
		}
		
		private void DifferentSize()
		{
			for (int i = 0; i < objShipParts.Count; i++)
			{
				// This overwrites each part's scale with a uniform 0.5 to 0.8; the saved
				// partsStartingSize brings it back on reset.
				float randSize = UnityEngine.Random.Range (0.5f, 0.8f);
				objShipParts [i].transform.localScale = new Vector3 (randSize, randSize, randSize);
			}
		}
		
		private void DestroysShip()
		{
			for (int i = 0; i < objShipParts.Count; i++)
			{
				Rigidbody2D partRigidBody2d = objShipParts[i].GetComponent<Rigidbody2D>();
				if (partRigidBody2d)
				{
					partRigidBody2d.AddForce(SpawnRandomForce(), ForceMode2D.Impulse);
				}
				
				// Only the first child is used, and it must hold a ParticleSystem.
				if (objShipParts[i].transform.childCount > 0)
					objShipParts[i].transform.GetChild(0).GetComponent<ParticleSystem>().Play();
			}
		}
		
		private Vector2 SpawnRandomForce()
		{
			float randX = UnityEngine.Random.Range(-1f, 1f);
			float randY = UnityEngine.Random.Range(-1f, 1f);

			// An axis drawn within 0.1 of zero is redrawn as a positive 0.2 to 0.6, so every part
			// is pushed noticeably on both axes. For example, a draw of 0.05 becomes something
			// like 0.4.
			randX = Mathf.Abs(randX) < 0.1f ? UnityEngine.Random.Range(0.2f, 0.6f) : randX;
			randY = Mathf.Abs(randY) < 0.1f ? UnityEngine.Random.Range(0.2f, 0.6f) : randY;

			// The impulse is tiny: a draw of (1, -1) gives (0.0004, -0.0004).
			return new Vector2(randX, randY) * 0.0004f;
		}
	}
}
