/*
 * Sets _Outline and _OutlineColor through a property block every frame while enabled, including in
 * edit mode, and turns the outline off on disable without changing the shared material.
 */
using UnityEngine;

namespace SpaceMap
{
[ExecuteInEditMode]
public class SpriteOutline : MonoBehaviour {
	private SpriteRenderer spriteRenderer;

	public Color color = Color.white;

	void OnEnable () {
		spriteRenderer = GetComponent<SpriteRenderer>();

		UpdateOutline(true);
	}

	void OnDisable () {
		UpdateOutline(false);
	}

	void Update () {
		UpdateOutline(true);
	}

	void UpdateOutline (bool outline) {
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		spriteRenderer.GetPropertyBlock(mpb);
		mpb.SetFloat("_Outline", outline ? 1f : 0);
		mpb.SetColor("_OutlineColor", color);
		spriteRenderer.SetPropertyBlock(mpb);
	}
}
}
