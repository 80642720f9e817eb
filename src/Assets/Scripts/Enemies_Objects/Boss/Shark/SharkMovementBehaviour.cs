/*
 * MonoBehaviour whose Start and Update are empty, so it does nothing.
 */
using UnityEngine;

public class SharkMovementBehaviour : MonoBehaviour {

	
	void Start () {
	}
	void Update () {

    }
}
