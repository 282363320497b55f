/*
 * Routes calls between windows and scene components without direct references. GameRoot.Start
 * creates a new Instance and registers each component under its exact runtime type. Each typed
 * listener field then forwards a call, by name and through reflection, to the [AddListenerEvent]
 * method of that registered object. Listeners keep no reference to their target and read Instance
 * on every call, so they always reach whatever the latest Start registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DltFramework
{
    /// <summary>
    /// How windows and scene components reach each other: one field per class with [AddListenerEvent]
    /// methods, each calling them on the instance the start registered.
    /// </summary>
    public class ListenerFrameComponent
    {
        /// <summary>
        /// Null until GameRoot.Start runs; each Start replaces it, and the earlier registry goes
        /// with it.
        /// </summary>
        public static ListenerFrameComponent Instance;

        public AssessmentModeDeviceAssemblySceneComponentListener assessmentModeDeviceAssemblySceneComponent = new AssessmentModeDeviceAssemblySceneComponentListener();
        public PracticeModeDeviceAssemblySceneComponentListener practiceModeDeviceAssemblySceneComponent = new PracticeModeDeviceAssemblySceneComponentListener();
        public NormalRunSceneComponentListener normalRunSceneComponent = new NormalRunSceneComponentListener();
        public ButtonAudioSceneComponentListener buttonAudioSceneComponent = new ButtonAudioSceneComponentListener();
        public DeviceSplitSceneComponentListener deviceSplitSceneComponent = new DeviceSplitSceneComponentListener();
        public StructuralCognitionListener structuralCognition = new StructuralCognitionListener();
        public AssessmentModeDeviceAssemblyListener assessmentModeDeviceAssembly = new AssessmentModeDeviceAssemblyListener();

        /// <summary>
        /// Keyed by exact runtime type, so there is one object per type, and a second registration
        /// of the same type overwrites the first.
        /// </summary>
        private readonly Dictionary<Type, MonoBehaviour> registered = new Dictionary<Type, MonoBehaviour>();

        internal void Register(MonoBehaviour component) => registered[component.GetType()] = component;

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException when the type was never registered or
        /// is a base type, such as BaseWindow.
        /// </summary>
        internal MonoBehaviour Get(Type type) => registered[type];
    }

    /// <summary>
    /// Calls the [AddListenerEvent] method named as the caller on the registered instance of T.
    /// </summary>
    public abstract class ListenerEvents<T> where T : MonoBehaviour
    {
        /// <summary>
        /// CallerMemberName fills methodName with the calling listener method's name, so each
        /// listener method must share the name of its target. Single throws when no marked method
        /// or more than one marked method has that name.
        /// </summary>
        protected object Call(object[] parameters = null, [CallerMemberName] string methodName = "")
        {
            MethodInfo method = typeof(T).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.Name == methodName && m.IsDefined(typeof(AddListenerEventAttribute)));
            // DoNotWrapExceptions lets an exception from the target surface as itself rather than
            // as a TargetInvocationException; void targets return null.
            return method.Invoke(ListenerFrameComponent.Instance.Get(typeof(T)), BindingFlags.DoNotWrapExceptions, null, parameters, null);
        }
    }

    public class AssessmentModeDeviceAssemblySceneComponentListener : ListenerEvents<AssessmentModeDeviceAssemblySceneComponent>
    {
        public void AssModelInit() => Call();
        public void AssModelExit() => Call();
        public void StartAssembly() => Call();
        public void EndAssembly() => Call();
        public void AssemblyRestoreRotate() => Call();
        /// <summary>
        /// The boxed return is cast back, so the target must return exactly a Dictionary&lt;int,
        /// float&gt;.
        /// </summary>
        public Dictionary<int, float> GetAssemblyScore() => (Dictionary<int, float>)Call();
    }

    public class PracticeModeDeviceAssemblySceneComponentListener : ListenerEvents<PracticeModeDeviceAssemblySceneComponent>
    {
        public List<Vector3> GetScatterPosition() => (List<Vector3>)Call();
        public List<Vector3> GetScatterRotation() => (List<Vector3>)Call();
        public void PraModeIdle() => Call();
        public void PraModeExit() => Call();
        public void DeviceAssemblyInit() => Call();
        /// <summary>
        /// The index is boxed into the argument array, and reflection requires it to match the
        /// target's parameter type.
        /// </summary>
        public void SetDeviceAssembly(int index) => Call(new object[] { index });
        public void EndSetDeviceAssembly() => Call();
    }

    public class NormalRunSceneComponentListener : ListenerEvents<NormalRunSceneComponent>
    {
        public void OnInit() => Call();
        public void OpenEffect() => Call();
        public void CloseEffect() => Call();
        public void OnEnd() => Call();
    }

    public class ButtonAudioSceneComponentListener : ListenerEvents<ButtonAudioSceneComponent>
    {
        public void PlayButtonPressAudio() => Call();
        public void PlayButtonUnpressAudio() => Call();
    }

    public class DeviceSplitSceneComponentListener : ListenerEvents<DeviceSplitSceneComponent>
    {
        public void DeviceSplitInit() => Call();
    }

    public class StructuralCognitionListener : ListenerEvents<StructuralCognition>
    {
        public void ShowReturnAndSkip() => Call();
        public void StopStructuralCognition() => Call();
    }

    public class AssessmentModeDeviceAssemblyListener : ListenerEvents<AssessmentModeDeviceAssembly>
    {
        public void ShowReturnAndSubmitScore() => Call();
    }
}
