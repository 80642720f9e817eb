/*
 * Pools asteroid objects taken from this object's children and releases them at a spawn point that
 * bounces up and down between two border markers. Start puts every child into the inactive queue
 * and hides it. StartSpawning then begins a repeating timer that starts a coroutine every 3
 * seconds, and after speedGeneration more seconds that coroutine reuses one queued asteroid.
 * Deactivate returns an asteroid to the queue, and Inst gives asteroids a static way to reach the
 * pool.
 */
using System.Collections;
using System.Collections.Generic;
using SpaceFly.Enemies;
using UnityEngine;

public class AsteroidPool: MonoBehaviour 
{

	public static AsteroidPool Inst;

	private List<Transform> Active;
	private Queue<Transform> Inactive;
	public GameObject objAsterSpawPoint;
	public GameObject objBorderTopPoint;
	public GameObject objBorderDownPoint;
	public GameObject objBorderLeftPoint;
	public float speedSpawnPoint;
	public int speedGeneration;
	private Vector2 spawnPointPosition;
	public bool isMoveUp = true;

	void Awake()
	{
		Inst = this;
	}

	void Start() 
	{
		Active = new List<Transform> ();
		// Capacity 10 is only an initial size; the queue grows if there are more children.
		Inactive = new Queue<Transform> (10);

		foreach (Transform child in transform) 
		{
			Inactive.Enqueue (child);
			child.gameObject.SetActive (false);
		}
	}

	public void StartSpawning()
	{
		InvokeRepeating("ActivateAsteroids", 0f, 3f);
	}

	void Update()
	{
		if (isMoveUp)
		{
			SpawnPointMoveUp();
		}
		else
		{
			SpawnPointMoveDown();
		}

		// Direction flips once the spawn point reaches or passes a border, so it can go past by up
		// to one frame's step before turning back.
		if (objAsterSpawPoint.transform.position.y >= objBorderTopPoint.transform.position.y)
		{
			isMoveUp = false;
		}
		else if (objAsterSpawPoint.transform.position.y <= objBorderDownPoint.transform.position.y)
		{
			isMoveUp = true;
		}
	}

	public void SpawnPointMoveUp()
	{
		// Moves through the Rigidbody2D, keeping x and shifting y by speedSpawnPoint times the
		// frame time, e.g. 2 × 0.02 = 0.04 units.
		spawnPointPosition.Set(objAsterSpawPoint.transform.position.x, objAsterSpawPoint.transform.position.y + speedSpawnPoint * Time.deltaTime);
		objAsterSpawPoint.GetComponent<Rigidbody2D>().MovePosition(spawnPointPosition);
	}

	public void SpawnPointMoveDown()
	{
		spawnPointPosition.Set(objAsterSpawPoint.transform.position.x, objAsterSpawPoint.transform.position.y - speedSpawnPoint *  Time.deltaTime);
		objAsterSpawPoint.GetComponent<Rigidbody2D>().MovePosition(spawnPointPosition);
	}

	public void  ActivateAsteroids()
	{
		// With the 3-second repeat, a delay of 4 leaves two of these coroutines pending at once.
		StartCoroutine(TimeNextAsteroidGeneration(speedGeneration));
	}

	public IEnumerator TimeNextAsteroidGeneration(float time)
	{
		yield return new WaitForSeconds(time);

		// When the queue is empty this spawn is skipped and no new asteroid is created.
		if (Inactive.Count > 0) {
			Transform asteroid = Inactive.Dequeue ();
			asteroid.gameObject.SetActive (true);
			asteroid.gameObject.transform.position = objAsterSpawPoint.transform.position;
			// Called after activation so health is refilled on every reuse; each pooled child must
			// carry an IWreckBehaviour component.
			asteroid.GetComponent<IWreckBehaviour>().WreckOnEnable();
			Active.Add (asteroid);
		}
	}

	public void Deactivate(Transform asteroid)
	{
		// Only asteroids in the active list are re-queued, so a repeated call for the same
		// asteroid does nothing.
		if (Active.Remove (asteroid)) 
		{
			asteroid.gameObject.SetActive (false);
			Inactive.Enqueue (asteroid);
		}
	}
}
