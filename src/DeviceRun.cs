using DltFramework;
using UnityEngine;

/// <summary>
/// Device-run screen that Return opens from the normal-run screen.
/// </summary>
[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class DeviceRun : BaseWindow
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
