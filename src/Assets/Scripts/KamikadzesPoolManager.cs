/*
 * Pools kamikadzes under this transform and launches them in chunks along paths read from a scene
 * hierarchy. Each child of pathes is a group, each of its children is one path, and that path's
 * children give its points. A chunk takes numberOfKamikadzesInChunk objects from the inactive list
 * and sends them along the group's first two paths in turn, each after a longer delay. Kill counts
 * from the wreck behaviour raise the next-attack signal at two thirds of the chunk and heal the
 * ship when all are killed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SpaceFly.GameController;

namespace SpaceFly
{
	public class KamikadzesPoolManager : MonoBehaviour
	{
		/// <summary>
		/// Reset per chunk and shared with KamikadzeAttackBehaviour, so the next-attack signal goes
		/// out once per chunk from whichever side gets there first.
		/// </summary>
		[HideInInspector]
		public bool isNextAttackSignalSent = false;

		[SerializeField]
		private GameObject pathes;

		[SerializeField]
		private int numberOfKamikadzesInChunk;

		[SerializeField]
		private float delayDelta;


		[SerializeField]
		private EffectsPoolManager explosionsPM;

		public List<Transform> activeKamikadzes;
		public List<Transform> inactiveKamikadzes;

		/// <summary>
		/// Outer list is the group, inner list the path, and each array its points in world space.
		/// </summary>
		private List<List<Vector3[]>> pathesList;


		/// <summary>
		/// Starts at 0, so when there are several groups the first random pick rerolls away from
		/// group 0.
		/// </summary>
		private int previousIndex;


		private int killedKamikadzesCount;
    
		private void Awake ()
		{
			activeKamikadzes = new List<Transform> ();
			inactiveKamikadzes = new List<Transform> ();
			pathesList = new List<List<Vector3[]>> ();
			// Resets the static crystal counter so a new pool starts a fresh count of six.
			SpaceFly.Enemies.Kamikadze.KamikadzeWreckBehaviour._counterForSpawningCrystals = 0;
        
        
			// Every child already under this transform counts as a pooled kamikadze and starts
			// inactive.
			foreach (Transform kamikadze in transform) {
				// Deactivates and add to the inactive list
				inactiveKamikadzes.Add (kamikadze);
				kamikadze.gameObject.SetActive (false);
			}

			foreach (Transform pathGroup in pathes.transform) {
				List<Vector3[]> childPathes = new List<Vector3[]> ();

				foreach (Transform child in pathGroup) {
					Vector3[] path = new Vector3[child.childCount];

					for (int i = 0; i < child.childCount; i++) {
						// Positions are read once here, so moving the path markers later has no
						// effect.
						path [i] = child.GetChild (i).position;
					}
					childPathes.Add (path);
				}
				pathesList.Add (childPathes);
			}
		}

		public void ActivateChunkOfKamikadzes ()
		{
			int index = Random.Range (0, pathes.transform.childCount);
			if (pathes.transform.childCount != 1)
				while (index == previousIndex) {
					index = Random.Range (0, pathes.transform.childCount);
				}
			ActivateKamikadzesOnPath (index);
		}

		public void ActivateKamikadzesOnPath (int pathIndex)
		{
			// An out-of-range index is ignored and nothing launches.
			if (pathIndex < 0 || pathIndex >= pathes.transform.childCount)
				return;
        
			previousIndex = pathIndex;
			isNextAttackSignalSent = false;

			// Instantiate additional kamikadzes if necessary
			if (inactiveKamikadzes.Count < numberOfKamikadzesInChunk) {
				// Example: a chunk of 6 with 4 inactive gives 2, and the loop makes 3 clones of
				// child 0, one more than needed.
				int kamikadzeCount = numberOfKamikadzesInChunk - inactiveKamikadzes.Count;
				for (int i = 0; i < kamikadzeCount + 1; i++) {
					GameObject kamikadze = Instantiate (transform.GetChild (0).gameObject, Vector2.zero, Quaternion.identity);
					kamikadze.SetActive (false);
					kamikadze.transform.SetParent (transform);
					inactiveKamikadzes.Add (kamikadze.transform);
				}
			}
		
			// Marks the object at chunk index - 1 of the inactive list; each coroutine removes the
			// list head before its first yield, so that object is the last one launched, with the
			// longest delay.
			ResetLastKamikadzeInChunk ();
			SetKilledKamikadzesCount (0);
			float time = 0;
        
			for (int i = 0; i < numberOfKamikadzesInChunk; i++) {
				// Even i takes path 0 and odd i takes path 1, so each group needs at least two
				// paths.
				StartCoroutine (ActivateKamikadze (time, ((i % 2 == 0) ? pathesList [pathIndex] [0] : pathesList [pathIndex] [1])));
				time += delayDelta;
			}

			Debug.Log (pathIndex);
		}

		public void SetKilledKamikadzesCount (int count)
		{
			killedKamikadzesCount = count;
			// Integer division: a chunk of 10 signals at (10 / 3) × 2 = 6 kills; a chunk under 3
			// gives 0, so the reset call at chunk start already sends the signal.
			if (!isNextAttackSignalSent && killedKamikadzesCount == (numberOfKamikadzesInChunk / 3) * 2) {
				isNextAttackSignalSent = true;
				if (SpaceFlyController.instance)
					SpaceFlyController.instance.nextAttack = true;
				else if (SpaceFlyComicsController.instance)
					SpaceFlyComicsController.instance.nextAttack = true; 
			}
			// Only kills reported through the setter count, so a kamikadze that finishes its path
			// keeps the chunk from reaching this.
			if (killedKamikadzesCount == numberOfKamikadzesInChunk) {
                    SpaceShipController.Instance.AddHealth();

                    AudioController.PlaySound("chainKill", AudioController.StreamGroup.FX, 1.0f);
			}
		}

		public int GetKilledKamikadzesCount ()
		{
			return killedKamikadzesCount;
		}

		public void DeactivateKamikadze (Transform kamikadze)
		{
			//Remove the kamikadze from the active, add to inactive and deactivate
			activeKamikadzes.Remove (kamikadze);
			inactiveKamikadzes.Add (kamikadze);
			kamikadze.gameObject.SetActive (false);
		}

		public void PlayExplosionEffect (Vector2 position)
		{
			explosionsPM.ActivateEffect (position);
		}

		public bool AreAllKamikadzesInactive ()
		{
			// True when no launched kamikadze is still flying or waiting to start.
			return activeKamikadzes.Count == 0;
		}

		IEnumerator ActivateKamikadze (float time, Vector3[] currentPath)
		{
			// The object moves to the active list at once but stays disabled until its delay
			// passes.
			Transform kamikadze = inactiveKamikadzes [0];
			inactiveKamikadzes.Remove (kamikadze);
			activeKamikadzes.Add (kamikadze);
			yield return new WaitForSeconds (time);
			// Move the first kamikadze from the list of inactive, add it to end of the list of activate kamikadzes
			kamikadze.GetComponent<SpaceFly.Enemies.Kamikadze.KamikadzeAttackBehaviour> ().ActivateAttack (currentPath);
		}

		void ResetLastKamikadzeInChunk ()
		{
			foreach (Transform kamikadze in transform) {
				kamikadze.GetComponent<SpaceFly.Enemies.Kamikadze.KamikadzeAttackBehaviour> ().isLastInChunk = false;
			}
			inactiveKamikadzes [numberOfKamikadzesInChunk - 1].GetComponent<SpaceFly.Enemies.Kamikadze.KamikadzeAttackBehaviour> ().isLastInChunk = true;
		}
	}
}
