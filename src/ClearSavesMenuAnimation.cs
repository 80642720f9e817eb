/*
 * Toggles the clear-saves menu by sliding its panel and fading the backdrop as one sequence on
 * unscaled time, so it runs during pause. Calls made while a move is running are ignored, and
 * OnMenuMoved runs when the sequence completes.
 */
using DG.Tweening;
using UnityEngine;

public partial class ClearSavesMenu
{
    public void ShowMenu()
    {
        if (isMoving)
            return;
        isMoving = true;
        menuShown = !menuShown;
        if (menuShown)
            BackObject.SetActive(true);
        PanelRaycaster.enabled = menuShown;

        seq = DOTween.Sequence()
            .Append(QuitMenuPanel.DOLocalMoveY(menuShown ? 0f : MenuShift.y, AnimationDuration))
            .Join(BackPanel.DOFade(menuShown ? TargetAlpha : 0f, AnimationDuration))
            .SetUpdate(true)
            .OnComplete(OnMenuMoved);
    }
}
