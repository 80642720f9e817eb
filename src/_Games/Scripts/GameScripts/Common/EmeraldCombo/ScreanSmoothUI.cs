// The game's own code (written for the port from its callers): the frames round the screen edges of the HUD — a red
// flash on damage (stronger the less health is left), a green flash on heal, a stun frame kept until hidden, and the
// critical-health frame that pulses while it is on. Each frame is a full-screen UI Image whose alpha is set or tweened.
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
        // Left to itself the critical frame beats slowly; UpdateCriticalHealthFrame drives it for a while instead.
        if (isCriticalEnabled && criticalFrame && Time.time > timeCriticalDriven)
            SetAlpha(criticalFrame, 0.25f + 0.35f * Mathf.PingPong(Time.time * 1.5f, 1f));
    }

    /// <summary>A red flash that fades out: from 0.3 alpha at full health to 1 with none left.</summary>
    public void ShowDamageFrame(float healthPercent)
    {
        Flash(damageFrame, Mathf.Lerp(0.3f, 1f, 1f - Mathf.Clamp01(healthPercent)));
    }

    public void ShowHeal()
    {
        Flash(healFrame, 0.6f);
    }

    /// <summary>Shows the stun frame until HideFrame.</summary>
    public void ShowStunnedPermanent()
    {
        if (!stunFrame)
            return;

        stunFrame.DOKill();
        stunFrame.DOFade(stunAlpha, 0.2f);
    }

    /// <summary>Fades out the stun frame and any flash; the critical frame has its own switch.</summary>
    public void HideFrame()
    {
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

    /// <summary>While the critical frame is on: its alpha is value (clamped to 0..1), the caller's heartbeat, in place of its own beat.</summary>
    public void UpdateCriticalHealthFrame(float value)
    {
        if (!isCriticalEnabled || !criticalFrame)
            return;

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
