using UnityEngine;

public class SimplePartRotation : MonoBehaviour {

    private float randSpeedRotation;
    // Use this for initialization
    void Start ()
	{
		randSpeedRotation = Random.Range(2.5f, 4f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Angles are degrees per frame, from 2.5 to 4 about each axis, not scaled by deltaTime.
		Quaternion rotation = Quaternion.AngleAxis(randSpeedRotation, Vector3.left);
		transform.rotation *= rotation;
		rotation = Quaternion.AngleAxis(randSpeedRotation, Vector3.up);
		transform.rotation *= rotation;
	}
}
