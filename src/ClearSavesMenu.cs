/*
 * Drives a confirmation panel for clearing saves. Start hides it by placing it 1000 units up,
 * making the backdrop transparent and turning off its raycaster. OK clears saves through
 * mainMenuController and then calls ShowMenu, as Cancel does.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class ClearSavesMenu : MonoBehaviour
{
    bool isMoving = false;
    bool menuShown = false;

    private Vector2 MenuShift = new Vector2(0, 1000);
    private float TargetAlpha = 0.8f;
    private float AnimationDuration = 0.25f;

    public GraphicRaycaster PanelRaycaster;

    public GameObject BackObject;
    public RectTransform QuitMenuPanel;
    public Image BackPanel;
    private Sequence seq;
    public MainMenuController mainMenuController;

    void Awake()
    {
    
    }

    void Start () 
    {
        BackObject.SetActive(false);
        PanelRaycaster.enabled = false;
        BackPanel.color = new Color(0, 0, 0, 0);
        QuitMenuPanel.localPosition = MenuShift;
        isMoving = menuShown = false;
    }

    public void OkPressed()
    {
        mainMenuController.ClearSaves();
        ShowMenu();
    }

    public void CancelPressed()
    {
        ShowMenu();
    }

    /// <summary>
    /// Ends the move state; the back object is switched off only when the finished move left the
    /// menu hidden.
    /// </summary>
    private void OnMenuMoved()
    {
        isMoving = false;
        
        if (!menuShown)
            BackObject.SetActive(false);
    }
}
