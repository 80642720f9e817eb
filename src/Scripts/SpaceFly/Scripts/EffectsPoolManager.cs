/*
 * Reuses particle or other effect objects that start as children of this object. ActivateEffect
 * takes the first inactive one, places it, plays its ParticleSystem if present, and schedules its
 * return after delay seconds. Subclasses hook in through the virtual methods, and the pool grows
 * by cloning the first active effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectsPoolManager : MonoBehaviour
{
    private List<Transform> _activeEffects;
    private List<Transform> _inactiveEffects;
    /// <summary>
    /// Seconds an effect stays active before the coroutine returns it to the pool.
    /// </summary>
    [SerializeField] private float delay = 2f;

    private void Awake()
    {
        _activeEffects = new List<Transform>();
        _inactiveEffects = new List<Transform>();
        foreach (Transform t in transform)
        {
            _inactiveEffects.Add(t);
            // Children are deactivated here so every effect starts hidden.
            t.gameObject.SetActive(false);
        }
    }

    public void ActivateEffect(Vector2 position)
    {
        GameObject effect = null;
        if (_inactiveEffects.Count == 0)
        {
            // Growing clones the first active effect, so this needs at least one effect to exist.
            // The hook is also run on the clone before it is hidden.
            effect = Instantiate(_activeEffects[0].gameObject, Vector2.zero, Quaternion.identity);
            EffectWillActivate(effect);
            effect.SetActive(false);
            effect.transform.SetParent(this.transform);
            _inactiveEffects.Add(effect.transform);
        }

        if (_inactiveEffects.Count > 0)
        {
            effect = _inactiveEffects[0].gameObject;
            _activeEffects.Add(effect.transform);
            _inactiveEffects.Remove(effect.transform);
            effect.transform.position = position;
            effect.gameObject.SetActive(true);
            // The will-activate hook runs after SetActive(true) and placement.
            EffectWillActivate(effect);


            if (effect.GetComponent<ParticleSystem>())
            {
                effect.GetComponent<ParticleSystem>().Play();
            }

            // The coroutine runs on this manager, so it stops if the manager is disabled, leaving
            // the effect active.
            StartCoroutine(WaitAndDeactivateEffect(effect.transform, delay));
        }

        if (effect != null)
        {
            EffectDidActivate(effect);
        }
    }

    protected virtual void EffectWillActivate(GameObject effect)
    {
    }

    protected virtual void EffectDidActivate(GameObject effect)
    {
    }

    protected virtual void EffectDidDeactivate(GameObject effect)
    {
    }


    IEnumerator WaitAndDeactivateEffect(Transform effect, float delay)
    {
        yield return new WaitForSeconds(delay);
        // The deactivate hook runs only after the effect is back in the inactive list.
        DeactivateEffect(effect);
        EffectDidDeactivate(effect.gameObject);
    }

    public void DeactivateEffect(Transform effect)
    {
        _activeEffects.Remove(effect);
        _inactiveEffects.Add(effect);
        effect.gameObject.SetActive(false);
    }
}
