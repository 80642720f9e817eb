using UnityEngine;
using DG.Tweening;

/// <summary>
/// Pools bomber debris using the EffectsPoolManager hooks. Every child part is moved back to the
/// local origin before showing and after hiding, and each part with a Rigidbody2D gets a small
/// random impulse once the effect is active.
/// </summary>
public class BomberPartsPool : EffectsPoolManager
{
    protected override void EffectDidActivate(GameObject effect)
    {
        GiveForceToParts(effect);
    }

    protected override void EffectDidDeactivate(GameObject effect)
    {
        ResetPartPosition(effect);
    }

    protected override void EffectWillActivate(GameObject effect)
    {
        ResetPartPosition(effect);
    }

    void ResetPartPosition(GameObject effect)
    {
        for (int i = 0; i < effect.transform.childCount; i++)
        {
            effect.transform.GetChild(i).transform.localPosition = new Vector3(0f, 0f, 0f);
        }
    }

    void GiveForceToParts(GameObject effect)
    {
        for (int i = 0; i < effect.transform.childCount; i++)
        {
            Rigidbody2D rb = effect.transform.GetChild(i).GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                rb.AddForce(SpawnRandomForce(), ForceMode2D.Impulse);
            }
        }
    }

	/// <summary>
	/// Each axis is drawn from [-1, 1], and magnitudes under 0.1 are replaced by [0.2, 0.6], so no
	/// axis is near zero. Example: x = 0.05 becomes, say, 0.4, y = -0.7, and the result is (0.0004,
	/// -0.0007).
	/// </summary>
	private Vector2 SpawnRandomForce()
	{
		float x = Random.Range(-1f, 1f);
		float y = Random.Range(-1f, 1f);
		x = Mathf.Abs(x) < 0.1f ? Random.Range(0.2f, 0.6f) : x;
		y = Mathf.Abs(y) < 0.1f ? Random.Range(0.2f, 0.6f) : y;

		return new Vector2(x, y) * 0.001f;
    }
}
