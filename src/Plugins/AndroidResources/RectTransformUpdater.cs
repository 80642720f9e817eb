/*
 * Re-raises Unity's rect dimension change callback as a UnityEvent that can be wired in the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class RectTransformUpdater : MonoBehaviour
{
    public UnityEvent OnDimensionsChanged;

    private void OnRectTransformDimensionsChange()
    {
        if (OnDimensionsChanged != null)
        {
            OnDimensionsChanged.Invoke();
        }
    }
}
