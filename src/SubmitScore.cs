using DltFramework;
using UnityEngine;

/// <summary>
/// Score screen that Submit Score opens from the assessment round.
/// </summary>
[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class SubmitScore : BaseWindow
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
