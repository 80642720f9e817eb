/*
 * Drives four overlay images purely by alpha. Damage and heal flash to a level and fade out over
 * flashDuration. Stun fades in and stays until HideFrame. Critical pulses in Update while enabled,
 * unless UpdateCriticalHealthFrame set its alpha within the last 0.1 s. Each action kills the
 * image's running tweens first, so an old fade cannot overwrite the new alpha.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScreanSmoothUI : MonoBehaviour
{
	[SerializeField] private Image damageFrame;
	[SerializeField] private Image healFrame;
	[SerializeField] private Image stunFrame;
	[SerializeField] private Image criticalFrame;

	[SerializeField] private float flashDuration = 0.6f;
	[SerializeField] private float stunAlpha = 0.7f;

	private bool isCriticalEnabled;
	private float timeCriticalDriven;

	private void Awake()
	{
		foreach (var frame in new[] { damageFrame, healFrame, stunFrame, criticalFrame })
		{
			if (frame)
			{
				frame.raycastTarget = false;
				SetAlpha(frame, 0f);
			}
		}
	}

	private void Update()
	{
		// The pulse runs 0.25 to 0.6. PingPong(t*1.5, 1) goes 0→1→0 every 1.33 s.
		if (isCriticalEnabled && criticalFrame && Time.time > timeCriticalDriven)
			SetAlpha(criticalFrame, 0.25f + 0.35f * Mathf.PingPong(Time.time * 1.5f, 1f));
	}

	public void ShowDamageFrame(float healthPercent)
	{
		// Lower health gives a stronger flash: 0.25 health gives Lerp(0.3, 1, 0.75) = 0.825, and
		// full health gives 0.3.
		Flash(damageFrame, Mathf.Lerp(0.3f, 1f, 1f - Mathf.Clamp01(healthPercent)));
	}

	public void ShowHeal()
	{
		Flash(healFrame, 0.6f);
	}

	public void ShowStunnedPermanent()
	{
		if (!stunFrame)
			return;

		stunFrame.DOKill();
		stunFrame.DOFade(stunAlpha, 0.2f);
	}

	public void HideFrame()
	{
		// The critical frame is left out here. Only SetCriticalFrameEnable fades it out.
		foreach (var frame in new[] { damageFrame, healFrame, stunFrame })
		{
			if (frame)
			{
				frame.DOKill();
				frame.DOFade(0f, 0.3f);
			}
		}
	}

	public void SetCriticalFrameEnable(bool isEnable)
	{
		isCriticalEnabled = isEnable;
		if (!criticalFrame)
			return;

		criticalFrame.DOKill();
		if (!isEnable)
			criticalFrame.DOFade(0f, 0.5f);
	}

	public void UpdateCriticalHealthFrame(float value)
	{
		if (!isCriticalEnabled || !criticalFrame)
			return;

		// Holds off the Update pulse for 0.1 s, so this value shows instead.
		timeCriticalDriven = Time.time + 0.1f;
		SetAlpha(criticalFrame, Mathf.Clamp01(value));
	}

	private void Flash(Image frame, float alpha)
	{
		if (!frame)
			return;

		frame.DOKill();
		SetAlpha(frame, alpha);
		frame.DOFade(0f, flashDuration);
	}

	private static void SetAlpha(Image frame, float alpha)
	{
		Color color = frame.color;
		color.a = alpha;
		frame.color = color;
	}
}
