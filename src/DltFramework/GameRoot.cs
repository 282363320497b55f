using System.Linq;
using UnityEngine;

namespace DltFramework
{
    /// <summary>
    /// The component Unity starts in the scene: registers every scene component and window below it
    /// with ListenerFrameComponent, starts the components and prepares the windows, all hidden.
    /// </summary>
    public class GameRoot : MonoBehaviour
    {
        public void Start()
        {
            ListenerFrameComponent.Instance = new ListenerFrameComponent();
            SceneComponent[] sceneComponents = GetComponentsInChildren<SceneComponent>(true);
            BaseWindow[] windows = GetComponentsInChildren<BaseWindow>(true);
            foreach (MonoBehaviour component in sceneComponents.Concat<MonoBehaviour>(windows))
            {
                ListenerFrameComponent.Instance.Register(component);
            }

            foreach (SceneComponent sceneComponent in sceneComponents)
            {
                sceneComponent.StartComponent();
            }

            foreach (BaseWindow window in windows)
            {
                window.CreateView();
            }
        }
    }
}
