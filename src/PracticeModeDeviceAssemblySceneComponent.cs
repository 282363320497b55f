/*
 * Runs the practice-mode assembly game, in which scattered parts are placed one at a time onto
 * their target poses. The part list is filled either from a split scene's list by
 * GetDeviceSplitDeviceEntity or by naming conventions in SetDataByEntityName, and scatter poses
 * are taken from the parts' current transforms. DeviceAssemblyInit locks every part at its scatter
 * pose. SetDeviceAssembly then unlocks one part and subscribes its release and focus handlers. A
 * release close enough to the target snaps the part into place and moves on to the next index, and
 * EndSetDeviceAssembly stops the sequence.
 */
using System;
using System.Collections.Generic;
using DltFramework;
using DG.Tweening;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

public class PracticeModeDeviceAssemblySceneComponent : SceneComponent
{
    /// <summary>
    /// 每个设备的分散位置信息
    /// </summary>
    public List<Vector3> scatterPositionList = new List<Vector3>();

    /// <summary>
    /// 每个设备的分散旋转信息
    /// </summary>
    public List<Vector3> scatterRotationList = new List<Vector3>();

    /// <summary>
    /// Both getters return the live list objects, not copies, so a listener that edits them changes
    /// the scatter data that SetDataByEntityName and GetDeviceSplitDeviceEntity read later.
    /// </summary>
    [AddListenerEvent]
    private List<Vector3> GetScatterPosition() => scatterPositionList;

    [AddListenerEvent]
    private List<Vector3> GetScatterRotation() => scatterRotationList;


    /// <summary>
    /// 设置序列分散位置信息
    /// </summary>
    public void SetScatterPosition()
    {
        // Clearing first keeps the list aligned one-to-one with deviceEntityNameList: index i
        // holds the local position part i has at the time of the call.
        scatterPositionList.Clear();
        for (int i = 0; i < deviceEntityNameList.Count; i++)
        {
            var entity = GetEntity<EntityItem>(deviceEntityNameList[i].deviceEntityName).gameObject;
            scatterPositionList.Add(entity.transform.localPosition);
        }
    }

    /// <summary>
    /// 设置序列分散旋转信息
    /// </summary>
    public void SetScatterRotation()
    {
        // Same alignment as the position list, storing local Euler angles in degrees.
        scatterRotationList.Clear();
        for (int i = 0; i < deviceEntityNameList.Count; i++)
        {
            var entity = GetEntity<EntityItem>(deviceEntityNameList[i].deviceEntityName).gameObject;
            scatterRotationList.Add(entity.transform.localEulerAngles);
        }
    }

    /// <summary>
    /// 通过组件获取实体
    /// </summary>
    public void SetDataByEntityName()
    {
        // The tooltip component is found by scene object name and is only read to supply names for
        // entries that have none.
        ToolTipInitComponent toolTipInitComponent = GameObject.Find("ToolTipInitComponent").GetComponent<ToolTipInitComponent>();
        
        for (int i = 0; i < deviceEntityNameList.Count; i++)
        {
            var entityData = deviceEntityNameList[i];

            // Empty names are filled from the tooltip component's objects in reverse order: with
            // three entries, entry 0 takes deviceEntityObj[2] and entry 2 takes
            // deviceEntityObj[0].
            if (toolTipInitComponent.deviceEntityObj.Count != 0 && string.IsNullOrEmpty(entityData.deviceEntityName))
            {
                entityData.deviceEntityName = toolTipInitComponent.deviceEntityObj[deviceEntityNameList.Count - 1 - i].name;
            }


            string nowEntityName = entityData.deviceEntityName;

            var entity = GetEntity<EntityItem>(nowEntityName).gameObject;

            // Derived names follow suffix conventions ("ToolTip", "_Target"), so entities with
            // exactly those names must exist for the later GetEntity and DisplayEntity calls.
            entityData.deviceToolTipEntityName = nowEntityName + "ToolTip";

            entityData.highEntityNameList.Clear();
            // Rebuilds the outline names from every MeshOutline on the part and its active
            // children, so that the assembly steps can toggle them by name.
            foreach (var t in entity.GetComponentsInChildren<MeshOutline>())
            {
                entityData.highEntityNameList.Add(t.name);
            }

            //目标位置
            entityData.targetEntity = nowEntityName + "_Target";
            // The target pose is read from the "_Target" entity's local transform;
            // DeviceAssemblyRelease measures the drop distance against this position in the same
            // local space.
            entityData.targetPosition = GetEntity<EntityItem>(nowEntityName + "_Target").transform.localPosition;
            entityData.targetRotation = GetEntity<EntityItem>(nowEntityName + "_Target").transform.localEulerAngles;

            //分散位置与旋转
            if (scatterPositionList.Count == deviceEntityNameList.Count)
            {
                entityData.scatterPosition = scatterPositionList[i];
            }

            if (scatterRotationList.Count == deviceEntityNameList.Count)
            {
                entityData.scatterRotation = scatterRotationList[i];
            }
        }
    }

    /// <summary>
    /// 设备拆分信息类
    /// </summary>
    [Serializable]
    public class DeviceAssemblyEntity
    {
        // 设备实体名字
        public string deviceEntityName;

        // 设备实体的工具提示名字
        public string deviceToolTipEntityName;

        // 设备实体上对应的高亮名字
        public List<string> highEntityNameList;

        // 组装的目标位置
        public Vector3 targetPosition;

        // 组装的目标旋转角度
        public Vector3 targetRotation;

        // 目标实体
        public string targetEntity;

        // 设备实体分散位置
        public Vector3 scatterPosition;

        // 设备实体分散旋转角度
        public Vector3 scatterRotation;
    }

    /// <summary>
    /// Ordered parts list; each index is one assembly step, and SetDeviceAssembly walks it from 0
    /// upward.
    /// </summary>
    public List<DeviceAssemblyEntity> deviceEntityNameList = new List<DeviceAssemblyEntity>();

    /// <summary>
    /// Step of the active part; DeviceAssemblyRelease advances it by passing this value plus one to
    /// SetDeviceAssembly.
    /// </summary>
    [SerializeField]
    private int currentDeviceAssemblyIndex = 0;

    /// <summary>
    /// Null when no part is active; Enter and Exit check this before using it.
    /// </summary>
    [SerializeField]
    private DeviceAssemblyEntity currentDeviceAssemblyEntity;

    /// <summary>
    /// Maximum local-space distance from the target at release for the part to snap into place.
    /// </summary>
    [SerializeField]
    private float deviceAssemblyDistance = 0.1f;

    /// <summary>
    /// 通过重排后的名字绑定设备名字
    /// </summary>
    public void GetDeviceSplitDeviceEntity(DeviceSplitSceneComponent deviceSplitSceneComponent)
    {
        deviceEntityNameList.Clear();
        // Walks the split list backwards, so the last split part becomes the first assembly step.
        for (int i = deviceSplitSceneComponent.deviceEntityNameList.Count - 1; i >= 0; i--)
        {
            var deviceSplitEntity = deviceSplitSceneComponent.deviceEntityNameList[i];
            // The index Count-1-i is the new entry's own position: with three split entries, i=2
            // builds entry 0 with scatterPositionList[0]. highEntityNameList is the same list
            // object as the split entry's, and scatterRotation is left at zero.
            deviceEntityNameList.Add(new DeviceAssemblyEntity
            {
                deviceEntityName = deviceSplitEntity.deviceEntityName,
                deviceToolTipEntityName = deviceSplitEntity.deviceToolTipEntityName,
                highEntityNameList = deviceSplitEntity.highEntityNameList,
                targetPosition = deviceSplitEntity.defaultPosition,
                targetRotation = deviceSplitEntity.defaultRotation,
                targetEntity = deviceSplitEntity.deviceEntityName + "_Target",
                scatterPosition = scatterPositionList[deviceSplitSceneComponent.deviceEntityNameList.Count - 1 - i],
            });
        }
    }

    /// <summary>
    /// The shared target model is shown while practice mode is idle and hidden by PraModeExit.
    /// </summary>
    [AddListenerEvent]
    void PraModeIdle()
    {
        DisplayEntity(true, "TypeOfModelBTarget");
    }

    [AddListenerEvent]
    void PraModeExit()
    {
        DisplayEntity(false, "TypeOfModelBTarget");
    }

    public override void StartComponent()
    {
    }

    /// <summary>
    /// Contains no await, so it finishes synchronously and puts every listed part into its locked,
    /// scattered state.
    /// </summary>
    [AddListenerEvent]
    async void DeviceAssemblyInit()
    {
        foreach (var deviceAssemblyEntity in deviceEntityNameList)
        {
            var entity = GetEntity<EntityItem>(deviceAssemblyEntity.deviceEntityName);

            // A missing part is logged and skipped, and the remaining entries are still reset.
            if (entity == null)
            {
                Debug.LogError("未找到设备实体：" + deviceAssemblyEntity.deviceEntityName);
                continue;
            }

            //对应实体脚本切换
            GetEntity<ObjectManipulator>(deviceAssemblyEntity.deviceEntityName).enabled = false;
            // Disabling the manipulator, bounds control and collider stops the user from handling
            // any part until SetDeviceAssembly unlocks one.
            GetEntity<BoundsControl>(deviceAssemblyEntity.deviceEntityName).enabled = false;
            GetEntity<BoxCollider>(deviceAssemblyEntity.deviceEntityName).enabled = false;


            GetEntity<EntityItem>(deviceAssemblyEntity.deviceEntityName).transform.localPosition = Vector3.one;

            DisplayEntity(false, deviceAssemblyEntity.targetEntity);
            for (int i = 0; i < deviceAssemblyEntity.highEntityNameList.Count; i++)
            {
                GetEntity<MeshOutline>(deviceAssemblyEntity.highEntityNameList[i]).enabled = false;
            }

            DisplayEntity(false, deviceAssemblyEntity.deviceToolTipEntityName);

            // The part ends at its recorded scatter pose, with the rotation built from the stored
            // Euler angles.
            entity.transform.localPosition = deviceAssemblyEntity.scatterPosition;
            entity.transform.localRotation = Quaternion.Euler(deviceAssemblyEntity.scatterRotation);
        }

        Debug.Log("分散完毕");
    }

    [AddListenerEvent]
    void SetDeviceAssembly(int index)
    {
        // DeviceAssemblyRelease calls this with index+1, so after the last part it logs this error
        // and returns, leaving the finished part as current with its listeners already removed.
        if (index < 0 || index >= deviceEntityNameList.Count)
        {
            Debug.LogError("组装设备序列越界");
            return;
        }

        // The index is stored before OnDeviceAssemblyInit so that the release handler can step
        // from it.
        currentDeviceAssemblyIndex = index;
        currentDeviceAssemblyEntity = deviceEntityNameList[currentDeviceAssemblyIndex];
        OnDeviceAssemblyInit();
    }

    [AddListenerEvent]
    void EndSetDeviceAssembly()
    {
        // Removes the three handlers that OnDeviceAssemblyInit added, only when a part is active.
        if (currentDeviceAssemblyEntity != null && !string.IsNullOrEmpty(currentDeviceAssemblyEntity.deviceEntityName))
        {
            //取消交互
            ((InteractableOnPressReceiver)GetEntity<Interactable>(currentDeviceAssemblyEntity.deviceEntityName).InteractableEvents[0].Receiver).OnRelease.RemoveListener(DeviceAssemblyRelease);
            ((InteractableOnFocusReceiver)GetEntity<Interactable>(currentDeviceAssemblyEntity.deviceEntityName).InteractableEvents[1].Receiver).OnFocusOn.RemoveListener(DeviceAssemblyEnter);
            ((InteractableOnFocusReceiver)GetEntity<Interactable>(currentDeviceAssemblyEntity.deviceEntityName).InteractableEvents[1].Receiver).OnFocusOff.RemoveListener(DeviceAssemblyExit);
        }

        // Clearing the current part turns any late focus events into no-ops.
        currentDeviceAssemblyEntity = null;

        foreach (var deviceAssemblyEntity in deviceEntityNameList)
        {
            //取消目标显示
            DisplayEntity(false, deviceAssemblyEntity.targetEntity);
        }
    }

    //初始化某个零件交互
    private void OnDeviceAssemblyInit()
    {
        //对应实体脚本切换
        GetEntity<ObjectManipulator>(currentDeviceAssemblyEntity.deviceEntityName).enabled = true;
        // Only the current part is unlocked; all others stay as DeviceAssemblyInit left them.
        GetEntity<BoundsControl>(currentDeviceAssemblyEntity.deviceEntityName).enabled = true;
        GetEntity<BoxCollider>(currentDeviceAssemblyEntity.deviceEntityName).enabled = true;


        for (int i = 0; i < currentDeviceAssemblyEntity.highEntityNameList.Count; i++)
        {
            GetEntity<MeshOutline>(currentDeviceAssemblyEntity.highEntityNameList[i]).enabled = true;
        }

        // The casts below rely on InteractableEvents[0] being a press receiver and [1] a focus
        // receiver on the part; the other methods remove handlers from the same entries.
        DisplayEntity(true, currentDeviceAssemblyEntity.targetEntity);

        //添加交互
        ((InteractableOnPressReceiver)GetEntity<Interactable>(currentDeviceAssemblyEntity.deviceEntityName).InteractableEvents[0].Receiver).OnRelease.AddListener(DeviceAssemblyRelease);
        ((InteractableOnFocusReceiver)GetEntity<Interactable>(currentDeviceAssemblyEntity.deviceEntityName).InteractableEvents[1].Receiver).OnFocusOn.AddListener(DeviceAssemblyEnter);
        ((InteractableOnFocusReceiver)GetEntity<Interactable>(currentDeviceAssemblyEntity.deviceEntityName).InteractableEvents[1].Receiver).OnFocusOff.AddListener(DeviceAssemblyExit);
    }

    /// <summary>
    /// Snaps only when close enough. With the default 0.1, a release 0.06 from the target snaps,
    /// while one 0.15 away leaves the part where it was dropped and still grabbable.
    /// </summary>
    private void DeviceAssemblyRelease()
    {
        if (Vector3.Distance(GetEntity<EntityItem>(currentDeviceAssemblyEntity.deviceEntityName).transform.localPosition, currentDeviceAssemblyEntity.targetPosition) > deviceAssemblyDistance)
        {
            return;
        }

        //对应实体脚本切换
        GetEntity<ObjectManipulator>(currentDeviceAssemblyEntity.deviceEntityName).enabled = false;
        // The placed part is locked again so it cannot be moved off its target.
        GetEntity<BoundsControl>(currentDeviceAssemblyEntity.deviceEntityName).enabled = false;
        GetEntity<BoxCollider>(currentDeviceAssemblyEntity.deviceEntityName).enabled = false;

        DisplayEntity(false, currentDeviceAssemblyEntity.targetEntity);
        for (int i = 0; i < currentDeviceAssemblyEntity.highEntityNameList.Count; i++)
        {
            GetEntity<MeshOutline>(currentDeviceAssemblyEntity.highEntityNameList[i]).enabled = false;
        }

        //取消交互
        ((InteractableOnPressReceiver)GetEntity<Interactable>(currentDeviceAssemblyEntity.deviceEntityName).InteractableEvents[0].Receiver).OnRelease.RemoveListener(DeviceAssemblyRelease);
        ((InteractableOnFocusReceiver)GetEntity<Interactable>(currentDeviceAssemblyEntity.deviceEntityName).InteractableEvents[1].Receiver).OnFocusOn.RemoveListener(DeviceAssemblyEnter);
        ((InteractableOnFocusReceiver)GetEntity<Interactable>(currentDeviceAssemblyEntity.deviceEntityName).InteractableEvents[1].Receiver).OnFocusOff.RemoveListener(DeviceAssemblyExit);

        //设置零件位置信息
        GetEntity<EntityItem>(currentDeviceAssemblyEntity.deviceEntityName).transform.localPosition = currentDeviceAssemblyEntity.targetPosition;
        // Applies the exact target pose and unit scale, discarding any move, turn or scale change
        // made while the part was being handled.
        GetEntity<EntityItem>(currentDeviceAssemblyEntity.deviceEntityName).transform.localEulerAngles = currentDeviceAssemblyEntity.targetRotation;
        GetEntity<EntityItem>(currentDeviceAssemblyEntity.deviceEntityName).transform.localScale = Vector3.one;

        // Hides the tooltip while this part is still current, then chains to the next step.
        DeviceAssemblyExit();
        
        SetDeviceAssembly(currentDeviceAssemblyIndex + 1);
    }

    /// <summary>
    /// Focus-off handler; it hides the part's tooltip.
    /// </summary>
    private void DeviceAssemblyExit()
    {
        if (currentDeviceAssemblyEntity == null)
            return;

        //取消部分显示
        DisplayEntity(false, currentDeviceAssemblyEntity.deviceToolTipEntityName);
    }

    /// <summary>
    /// Focus-on handler; it shows the tooltip of the part being assembled.
    /// </summary>
    private void DeviceAssemblyEnter()
    {
        if (currentDeviceAssemblyEntity == null)
            return;

        //显示部分
        DisplayEntity(true, currentDeviceAssemblyEntity.deviceToolTipEntityName);
    }

    public override void EndComponent()
    {
    }
}
