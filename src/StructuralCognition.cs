using DltFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 结构认知界面: the structure-learning view, whose Skip button opens SkipStructuralCognition.
/// </summary>
[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class StructuralCognition : BaseWindow
{
    private GameObject _return;
    private Image _returnNoSelect;
    private GameObject _skip;
    private Image _skipNoSelect;

    public override void Init()
    {
    }

    protected override void InitView()
    {
        BindUi(ref _return, "Return");
        BindUi(ref _returnNoSelect, "ReturnNoSelect");
        BindUi(ref _skip, "Skip");
        BindUi(ref _skipNoSelect, "SkipNoSelect");
    }

    protected override void InitListener()
    {
    }

    [AddListenerEvent]
    private void ShowReturnAndSkip()
    {
        // Restores the idle look: button roots and their unselected images on.
        DisPlayObj(true, _return, _returnNoSelect.gameObject, _skip, _skipNoSelect.gameObject);
    }

    [AddListenerEvent]
    private void StopStructuralCognition()
    {
        // Ends structure learning: every listed part's tooltip is hidden.
        foreach (GameObject deviceEntity in GameObject.Find("ToolTipInitComponent").GetComponent<ToolTipInitComponent>().deviceEntityObj)
        {
            GameObject toolTip = GameObject.Find(deviceEntity.name + "ToolTip");
            if (toolTip != null)
            {
                toolTip.SetActive(false);
            }
        }
    }
}
