/*
 * Each frame, raises OnKeyPressed for every KeyCode pressed down that frame, skipping the scan
 * when nothing listens.
 */
using System;
using UnityEngine;

public class KeyListener : MonoBehaviour
{
	public static event Action<KeyCode> OnKeyPressed;

	private static readonly KeyCode[] keys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

	private void Update()
	{
		if (OnKeyPressed == null) return;
		foreach (KeyCode key in keys)
			if (Input.GetKeyDown(key))
				OnKeyPressed(key);
	}
}
