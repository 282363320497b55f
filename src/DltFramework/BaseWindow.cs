using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DltFramework
{
    /// <summary>
    /// A window: binds its controls once, runs Init each time it is shown and OnViewHide when hidden.
    /// </summary>
    public abstract class BaseWindow : MonoBehaviour
    {
        public abstract void Init();

        protected abstract void InitView();

        protected abstract void InitListener();

        public virtual void OnViewHide()
        {
            gameObject.SetActive(false);
        }

        public static void ShowView(Type windowType)
        {
            BaseWindow window = (BaseWindow)ListenerFrameComponent.Instance.Get(windowType);
            window.gameObject.SetActive(true);
            window.Init();
        }

        public static void HideView(Type windowType)
        {
            ((BaseWindow)ListenerFrameComponent.Instance.Get(windowType)).OnViewHide();
        }

        protected void HideThisView()
        {
            HideView(GetType());
        }

        /// <summary>
        /// Binds the window's descendant of that name: the GameObject itself, or its component of the
        /// field's type.
        /// </summary>
        protected void BindUi<T>(ref T field, string objName) where T : class
        {
            Transform found = GetComponentsInChildren<Transform>(true).First(child => child.name == objName);
            field = found.gameObject as T ?? found.GetComponent<T>();
        }

        protected void DisPlayObj(bool isDisplay, params GameObject[] objs)
        {
            foreach (GameObject obj in objs)
            {
                obj.SetActive(isDisplay);
            }
        }

        protected void DisPlayObj(bool isDisplay, params Image[] images)
        {
            DisPlayObj(isDisplay, images.Select(image => image.gameObject).ToArray());
        }

        // Called once by the start: binds the controls and leaves the window hidden until shown.
        internal void CreateView()
        {
            InitView();
            InitListener();
            gameObject.SetActive(false);
        }
    }
}
