using System.Linq;
using UnityEngine;

namespace DltFramework
{
    /// <summary>
    /// Scene-side logic of a screen, working on the scene's entities by name.
    /// </summary>
    public abstract class SceneComponent : MonoBehaviour
    {
        public abstract void StartComponent();

        public abstract void EndComponent();

        /// <summary>
        /// Component T of the entity of that name, shown or hidden; null where there is none.
        /// </summary>
        protected T GetEntity<T>(string entityName) where T : Component
        {
            EntityItem entity = Object.FindObjectsOfType<EntityItem>(true).FirstOrDefault(item => item.name == entityName);
            return entity == null ? null : entity.GetComponent<T>();
        }

        protected void DisplayEntity(bool isDisplay, params string[] entityNames)
        {
            foreach (string entityName in entityNames)
            {
                GetEntity<EntityItem>(entityName).gameObject.SetActive(isDisplay);
            }
        }
    }
}
