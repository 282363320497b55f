using UnityEngine;

namespace DltFramework
{
    /// <summary>
    /// The component every window requires beside its own script.
    /// </summary>
    public class BaseWindowGenerateScripts : MonoBehaviour
    {
    }
}
