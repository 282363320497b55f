using DltFramework;
using UnityEngine;

/// <summary>
/// Exit prompt that Return opens from the assessment round.
/// </summary>
[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class ExitAssessmentMode : BaseWindow
{
    public override void Init()
    {
    }

    protected override void InitView()
    {
    }

    protected override void InitListener()
    {
    }
}
