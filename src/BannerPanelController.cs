/*
 * Resizes and places a UI panel around a banner each time BannerUpdated reports a banner size and
 * anchor. The panel is enlarged by a margin fraction of the banner height and pinned at that
 * anchor.
 */
using FenveFen;
using UnityEngine;

public class BannerPanelController : BannerListener
{
    private RectTransform panel;
    protected float margin = 0.2f;

    private void Awake()
    {
        panel = GetComponent<RectTransform>();
    }

    public float Margin
    {
        get { return margin; }
        set {
            // Setting Margin also calls UpdateBannerPanel.
            margin = value;
            UpdateBannerPanel();
        }
    }

    protected override void BannerUpdated(Vector2 size, Vector2 anchor)
    {
        // Does nothing until Awake has cached the panel and ManagerGoogle.Instance exists.
        if (ManagerGoogle.Instance != null && panel != null)
        {
            // Width and height both grow by the same amount taken from the height: a 320×50 banner
            // with margin 0.2 gives delta 10 and a 330×60 panel.
            float delta_size = size.y * margin;
            size.x += delta_size;
            size.y += delta_size;
            panel.sizeDelta = size;

            panel.pivot = anchor;
            panel.anchorMax = anchor;
            panel.anchorMin = anchor;
            panel.anchoredPosition = GetPos(delta_size, anchor);
        }
    }

    private Vector2 GetPos(float delta_size, Vector2 pivot)
    {
        delta_size *= 0.5f;
        return new Vector2(GetAxisOffset(delta_size, pivot.x), GetAxisOffset(delta_size, pivot.y));
    }

    /// <summary>
    /// Pivot 0 shifts by minus the half-delta, pivot 1 by plus it, and any other pivot such as 0.5
    /// gives 0. With delta 10, pivot (0.5, 0) yields position (0, −5).
    /// </summary>
    private float GetAxisOffset(float offset, float pivot)
    {
        float res = 0;
        if (pivot == 0.0f)
            res -= offset;

        if (pivot == 1.0f)
            res += offset;

        return res;
    }
}
