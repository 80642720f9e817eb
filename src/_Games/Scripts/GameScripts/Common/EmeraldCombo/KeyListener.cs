using System;
using UnityEngine;

/// <summary>Tells who listens which key was pressed (the back key is Escape).</summary>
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
