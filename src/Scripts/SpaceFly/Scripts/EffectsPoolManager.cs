using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectsPoolManager : MonoBehaviour
{
    private List<Transform> _activeEffects;
    private List<Transform> _inactiveEffects;
    [SerializeField] private float delay = 2f;

    private void Awake()
    {
        _activeEffects = new List<Transform>();
        _inactiveEffects = new List<Transform>();
        foreach (Transform t in transform)
        {
            _inactiveEffects.Add(t);
            t.gameObject.SetActive(false);
        }
    }

    public void ActivateEffect(Vector2 position)
    {
        GameObject g = null;
        if (_inactiveEffects.Count == 0)
        {
            g = Instantiate(_activeEffects[0].gameObject, Vector2.zero, Quaternion.identity);
            EffectWillActivate(g);
            g.SetActive(false);
            g.transform.SetParent(this.transform);
            _inactiveEffects.Add(g.transform);
        }

        if (_inactiveEffects.Count > 0)
        {
            g = _inactiveEffects[0].gameObject;
            _activeEffects.Add(g.transform);
            _inactiveEffects.Remove(g.transform);
            g.transform.position = position;
            g.gameObject.SetActive(true);
            EffectWillActivate(g);


            if (g.GetComponent<ParticleSystem>())
            {
                g.GetComponent<ParticleSystem>().Play();
            }

            StartCoroutine(WaitAndDeactivateEffect(g.transform, delay));
        }

        if (g != null)
        {
            EffectDidActivate(g);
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
