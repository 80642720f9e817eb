/*
 * Shows one toggle per ad network and ad type, and each toggle reflects whether that ad is ready.
 * On enable it walks every EventSource value, asks the AdEventsListener singleton for that type's
 * current ready map, and marks the matching toggles. It then subscribes MarkToggle to OnAdEvent so
 * later reports update the same toggles, and disabling unsubscribes. Toggles are created only when
 * a network and type pair is first seen, under the holder for that type, and are cached by a
 * combined key, so each pair gets at most one toggle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdEventsGUI : MonoBehaviour
{
    public GameObject toggle_prefab;

    public Transform banner_holder;

    public Transform native_holder;

    public Transform interstitial_holder;

    public Transform rewarded_holder;

    /// <summary>
    /// Keyed by GetKey. A value may be null when CreateToggle could not build a toggle, and that
    /// null stays cached, so creation is not retried for that pair.
    /// </summary>
    private Dictionary<string, Toggle> toggles;

    private void Awake()
    {
        toggles = new Dictionary<string, Toggle>();
    }

    private void OnEnable()
    {
        Array values = Enum.GetValues(typeof(FenveFen.AdEventsListener.EventSource));
        foreach (FenveFen.AdEventsListener.EventSource src in values)
        {
            Dictionary<string, bool> adReady = FenveFen.AdEventsListener.Instance.GetAdReady(src);
            foreach (KeyValuePair<string, bool> item in adReady)
            {
                MarkToggle(item.Key, src, item.Value);
            }
        }
        // Subscribing after the initial pass means the snapshot is drawn first, and events raised
        // later overwrite it.
        Subscribe();
    }

    private void OnDisable()
    {
        Unsubscribe();
    }

    private void Subscribe()
    {
        FenveFen.AdEventsListener.OnAdEvent += MarkToggle;
    }

    private void Unsubscribe()
    {
        FenveFen.AdEventsListener.OnAdEvent -= MarkToggle;
    }

    /// <summary>
    /// Turns the toggle on and colours its target graphic green when available, or off and red when
    /// not, creating the toggle the first time a pair is seen.
    /// </summary>
    private void MarkToggle(string net, FenveFen.AdEventsListener.EventSource src, bool available)
    {
        string key = GetKey(net, src);
        if (!toggles.ContainsKey(key))
        {
            toggles.Add(key, CreateToggle(net, GetParent(src)));
        }
        // A null entry means CreateToggle had no prefab or no holder for this pair, so nothing is
        // drawn.
        if (toggles[key] == null)
        {
            return;
        }
        toggles[key].isOn = available;
        if (toggles[key].targetGraphic)
        {
            toggles[key].targetGraphic.color = (available ? Color.green : Color.red);
        }
    }

    /// <summary>
    /// Maps an ad type to its holder Transform. Any EventSource value not listed gives null, which
    /// makes CreateToggle return null.
    /// </summary>
    private Transform GetParent(FenveFen.AdEventsListener.EventSource src)
    {
        Transform result = null;
        switch (src)
        {
            case FenveFen.AdEventsListener.EventSource.Banner:
                result = banner_holder;
                break;
            case FenveFen.AdEventsListener.EventSource.Interstitial:
                result = interstitial_holder;
                break;
            case FenveFen.AdEventsListener.EventSource.Rewarded:
                result = rewarded_holder;
                break;
            case FenveFen.AdEventsListener.EventSource.Native:
                result = native_holder;
                break;
        }
        return result;
    }

    private string GetKey(string net, FenveFen.AdEventsListener.EventSource src)
    {
        // For example, network "net1" with Banner gives the key "net1_Banner".
        return net + "_" + src.ToString();
    }

    private Toggle CreateToggle(string label, Transform parent)
    {
        Toggle result = null;
        if (toggle_prefab != null && parent != null)
        {
            GameObject toggleObject = Instantiate(toggle_prefab, parent.position, parent.rotation);
            toggleObject.SetActive(true);
            // SetParent keeps the world pose taken from the holder, so local scale is reset to one
            // afterwards to size the toggle relative to the holder.
            toggleObject.transform.SetParent(parent);
            toggleObject.transform.localScale = Vector3.one;
            Text labelText = toggleObject.GetComponentInChildren<Text>();
            if (labelText != null)
            {
                labelText.text = label;
            }
            result = toggleObject.GetComponent<Toggle>();
        }
        return result;
    }
}
