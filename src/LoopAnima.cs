using UnityEngine;

/// <summary>
/// Loops the effect's Animation while this component is enabled.
/// </summary>
public class LoopAnima : MonoBehaviour
{
    private void OnEnable()
    {
        GetComponent<Animation>().Play();
    }

    private void OnDisable()
    {
        GetComponent<Animation>().Stop();
    }
}
