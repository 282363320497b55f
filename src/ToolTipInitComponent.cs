using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the device parts that carry a tooltip.
/// </summary>
public class ToolTipInitComponent : MonoBehaviour
{
    public List<GameObject> deviceEntityObj = new List<GameObject>();
}
