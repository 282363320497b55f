using UnityEngine;

namespace DltFramework
{
    /// <summary>
    /// Marks a scene object as an entity, which scene components find by its name.
    /// </summary>
    public class EntityItem : MonoBehaviour
    {
    }
}
