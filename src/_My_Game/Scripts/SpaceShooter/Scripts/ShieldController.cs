/*
 * Gives the player a timed shield that absorbs a fixed number of hits. Activate restarts the
 * lifetime timer and resets the alpha, and disabling the object cancels a pending timeout.
 */
using DG.Tweening;
using UnityEngine;

public class ShieldController : MonoBehaviour {

	[SerializeField] private float ShieldLifetime;
	[SerializeField] private int ExtraHealth;

	private SpriteRenderer spriteRenderer;

	private float fadeValue;
	private int health;
	// Use this for initialization
	void Awake () {
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	private void OnDisable()
	{
		if (IsInvoking("Deactivate"))
		{
			CancelInvoke("Deactivate");
		}
	}

	public void Activate()
	{
		gameObject.SetActive(true);
		fadeValue = 0.9f;
		health = ExtraHealth;
		CancelInvoke("Deactivate");
		Invoke("Deactivate", ShieldLifetime);
		spriteRenderer.DOFade(fadeValue, 0f);
	}

	public void GetDamage()
	{
		PlayAnimation();
		// Each hit dims the target alpha by 0.2 (0.9, 0.7, 0.5…). The shield drops when health
		// reaches exactly zero; with ExtraHealth 0 only the timer ends it.
		if (--health == 0) Deactivate();
	}

	private void PlayAnimation()
	{
		fadeValue -= 0.2f;
		spriteRenderer.DOFade(0, 0.35f).OnComplete(GrowFadeToCurrentValue);
	}

	private void GrowFadeToCurrentValue()
	{
		spriteRenderer.DOFade(fadeValue, 0.35f);
	}

	private void Deactivate()
	{
		gameObject.SetActive(false);
	}
}
