/*
 * Runs the scoring side of an assessment assembly round over a list of part entries.
 * SetDataByEntityName fills each entry with its part name, target marker name, target pose,
 * outline child names and scatter pose. StartAssembly then zeroes the scores, makes each part
 * grabbable, scatters it and registers a release listener per part. On release, OnAssemblyCorrect
 * snaps a part that lies close enough to its target, scoring it only while every snap so far has
 * followed list order. EndAssembly hides the markers and removes the remaining listeners.
 */
using DG.Tweening;
using DltFramework;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AssessmentModeDeviceAssemblySceneComponent : SceneComponent
{
    public List<PracticeModeDeviceAssemblySceneComponent.DeviceAssemblyEntity> deviceEntityNameList = new List<PracticeModeDeviceAssemblySceneComponent.DeviceAssemblyEntity>();
    /// <summary>
    /// Also counts the parts snapped so far; a snap is in order when the part's list index equals
    /// this count.
    /// </summary>
    public int currentDeviceAssemblyIndex = 0; //当前拆装的设备的索引
    [SerializeField]
    private float deviceAssemblyDistance = 0.1f;
    /// <summary>
    /// Stays true from StartAssembly until the first out-of-order snap; once false, no later snap
    /// in the round earns points.
    /// </summary>
    public bool isDeviceAssemblyCorrect = false;
    /// <summary>
    /// Shared equally among entries, so an in-order snap earns fullScore divided by the entry
    /// count.
    /// </summary>
    public float fullScore;
    public Dictionary<int, float> assemblyScore = new Dictionary<int, float>(); //所有拆装实体的得分
    public List<Vector3> scatterPositionList = new List<Vector3>();
    public List<Vector3> scatterRotationList = new List<Vector3>();
    /// <summary>
    /// Keeps the exact delegate registered for each part name, so that same listener can be removed
    /// later.
    /// </summary>
    private Dictionary<string, Action> onClickActions = new Dictionary<string, Action>(); //目标设备实体的方法

    public void SetDataByEntityName()
    {
        ToolTipInitComponent toolTipInitComponent = GameObject.Find("ToolTipInitComponent").GetComponent<ToolTipInitComponent>();
        for (int i = 0; i < deviceEntityNameList.Count; i++)
        {
            // An unnamed entry takes a name from the tooltip component's objects in reverse order:
            // with 3 entries, entry 0 takes deviceEntityObj[2] and entry 2 takes
            // deviceEntityObj[0].
            if (toolTipInitComponent.deviceEntityObj.Count != 0 && string.IsNullOrEmpty(deviceEntityNameList[i].deviceEntityName))
            {
                deviceEntityNameList[i].deviceEntityName = toolTipInitComponent.deviceEntityObj[deviceEntityNameList.Count - i - 1].name;
            }

            string deviceEntityName = deviceEntityNameList[i].deviceEntityName;

            GameObject deviceEntity = GetEntity<EntityItem>(deviceEntityName).gameObject;

            deviceEntityNameList[i].deviceToolTipEntityName = deviceEntityName + "ToolTip";

            // Cleared first so a repeated call does not append the outline names twice.
            deviceEntityNameList[i].highEntityNameList.Clear();
            MeshOutline[] meshOutlines = deviceEntity.GetComponentsInChildren<MeshOutline>();
            foreach (var item in meshOutlines)
            {
                deviceEntityNameList[i].highEntityNameList.Add(item.name);
            }

            deviceEntityNameList[i].targetEntity = deviceEntityName + "_Target";
            // The target pose is read in local space, matching the local-space distance check and
            // snapping in OnAssemblyCorrect.
            deviceEntityNameList[i].targetPosition = GetEntity<EntityItem>(deviceEntityName + "_Target").transform.localPosition;
            deviceEntityNameList[i].targetRotation = GetEntity<EntityItem>(deviceEntityName + "_Target").transform.localEulerAngles;

            scatterPositionList = ListenerFrameComponent.Instance.practiceModeDeviceAssemblySceneComponent.GetScatterPosition();

            scatterRotationList = ListenerFrameComponent.Instance.practiceModeDeviceAssemblySceneComponent.GetScatterRotation();

            // A scatter value is copied only when the list has one item per entry; otherwise the
            // entry keeps the scatter pose it already held.
            if (scatterPositionList.Count == deviceEntityNameList.Count)
            {
                deviceEntityNameList[i].scatterPosition = scatterPositionList[i];
            }

            if (scatterRotationList.Count == deviceEntityNameList.Count)
            {
                deviceEntityNameList[i].scatterRotation = scatterRotationList[i];
            }
        }
    }

    public override void StartComponent()
    {

    }

    [AddListenerEvent]
    private void AssModelInit()
    {
        DisplayEntity(true, "TypeOfModelBTarget");
    }

    [AddListenerEvent]
    private void AssModelExit()
    {
        DisplayEntity(false, "TypeOfModelBTarget");
    }

    [AddListenerEvent]
    private async void StartAssembly()
    {
        // Each entry starts at 0 points, so a part never snapped still scores 0.
        assemblyScore.Clear();
        for (int i = 0; i < deviceEntityNameList.Count; i++)
        {
            assemblyScore.Add(i, 0);
        }

        foreach (var item in deviceEntityNameList)
        {
            EntityItem deviceEntity = GetEntity<EntityItem>(item.deviceEntityName);
            if (deviceEntity == null)
            {
                Debug.LogError("未找到设备实体：" + item.deviceEntityName);
                continue;
            }

            // Turned on so the part can be grabbed; OnAssemblyCorrect turns them off again when
            // the part snaps.
            GetEntity<ObjectManipulator>(item.deviceEntityName).enabled = true;
            GetEntity<BoundsControl>(item.deviceEntityName).enabled = true;
            GetEntity<BoxCollider>(item.deviceEntityName).enabled = true;

            // Each part starts from local (1,1,1), so every scatter tween begins from the same
            // point.
            GetEntity<EntityItem>(item.deviceEntityName).transform.localPosition = Vector3.one;

            DisplayEntity(true, item.targetEntity);

            for (int i = 0; i < item.highEntityNameList.Count; i++)
            {
                GetEntity<MeshOutline>(item.highEntityNameList[i]).enabled = false;
            }

            // The await splits the loop, so the parts start their 0.5 s scatter tweens one after
            // another rather than all within one call.
            await UniTask.Delay(TimeSpan.FromMilliseconds(0.1f));

            ////设置散落位置,播放动画
            deviceEntity.transform.DOLocalMove(item.scatterPosition, 0.5f);
            deviceEntity.transform.DOLocalRotate(item.scatterRotation, 0.5f);
        }

        // The index, the flag and the listeners are set only after the scatter loop, so a release
        // during scattering is not scored.
        currentDeviceAssemblyIndex = 0;
        isDeviceAssemblyCorrect = true;

        //监听所有设备实体的方法
        foreach (var item in deviceEntityNameList)
        {
            var deviceName = item.deviceEntityName;
            // deviceName is a fresh local on each pass, so each closure looks up its own part, and
            // onClickActions keeps the closure so its Invoke can be removed later.
            onClickActions[deviceName] = () =>
            {
                OnAssemblyCorrect(GetDeviceAssemblyEntity(deviceName));
            };

            ((InteractableOnPressReceiver)GetEntity<Interactable>(deviceName).InteractableEvents[0].Receiver).OnRelease.AddListener(onClickActions[deviceName].Invoke);
            if (string.IsNullOrEmpty(deviceName))
            {
                Debug.LogError("未找到设备实体：" + deviceName);
            }
        }
    }

    [AddListenerEvent]
    private void EndAssembly()
    {
        foreach (var item in deviceEntityNameList)
        {
            DisplayEntity(false, item.targetEntity);
            // Drops the release listener of every part not snapped, so a reopened round does not
            // score a release twice.
            if (onClickActions.TryGetValue(item.deviceEntityName, out Action onClick))
            {
                ((InteractableOnPressReceiver)GetEntity<Interactable>(item.deviceEntityName).InteractableEvents[0].Receiver).OnRelease.RemoveListener(onClick.Invoke);
            }
        }
    }

    private void OnAssemblyCorrect(PracticeModeDeviceAssemblySceneComponent.DeviceAssemblyEntity deviceAssemblyEntity)
    {
        // A release farther than deviceAssemblyDistance leaves the part loose with its listener in
        // place, so it can be tried again.
        if (Vector3.Distance(GetEntity<EntityItem>(deviceAssemblyEntity.deviceEntityName).transform.localPosition,
            deviceAssemblyEntity.targetPosition) > deviceAssemblyDistance)
        {
            return;
        }

        // Removing the listener first means a snapped part is scored only once.
        string deviceName = deviceAssemblyEntity.deviceEntityName;
        ((InteractableOnPressReceiver)GetEntity<Interactable>(deviceName).InteractableEvents[0].Receiver).OnRelease.RemoveListener(onClickActions[deviceName].Invoke);

        if (string.IsNullOrEmpty(deviceName))
        {
            Debug.LogError("未找到设备实体：" + deviceName);
        }

        // The snapped part can no longer be moved, and its pose is forced to the target pose at
        // unit scale.
        GetEntity<ObjectManipulator>(deviceName).enabled = false;
        GetEntity<BoundsControl>(deviceName).enabled = false;

        GetEntity<BoxCollider>(deviceName).enabled = false;

        DisplayEntity(false, deviceAssemblyEntity.targetEntity);

        GetEntity<EntityItem>(deviceName).transform.localPosition = deviceAssemblyEntity.targetPosition;
        GetEntity<EntityItem>(deviceName).transform.localEulerAngles = deviceAssemblyEntity.targetRotation;
        GetEntity<EntityItem>(deviceName).transform.localScale = Vector3.one;


        //判断是否为正确的装配顺序
        int currentResolveIndex = GetDeviceAssemblyIndex(deviceAssemblyEntity.deviceEntityName);
        Debug.LogError("当前装配的是第" + currentResolveIndex + "个组件！");
        // With 4 entries and fullScore 100, snapping entries 0 then 1 gives 25 each; snapping
        // entry 2 first gives 0 and clears the flag, so every later snap also scores 0, even in
        // order.
        float score = 0;
        if (isDeviceAssemblyCorrect == true)
        {
            Debug.LogError("目前拆装设备的索引为：" + currentDeviceAssemblyIndex);
            if (currentResolveIndex == currentDeviceAssemblyIndex)
            {
                Debug.LogError(deviceName + " ---组装正确！---");
                score = fullScore / deviceEntityNameList.Count;
            }
            else
            {
                Debug.LogError(deviceName + " ---组装错误！---");
                isDeviceAssemblyCorrect = false;
            }
        }

        //添加各台设备拆装得分
        if (assemblyScore.ContainsKey(currentResolveIndex) == false)
        {
            assemblyScore.Add(currentResolveIndex, score);
        }

        assemblyScore[currentResolveIndex] = score;

        // Counts snaps, not correct ones, so after a wrong snap the count and the list indexes no
        // longer line up.
        currentDeviceAssemblyIndex++;
    }

    [AddListenerEvent]
    private void AssemblyRestoreRotate()
    {
        // Only rotation is restored; each part keeps its current position.
        for (int i = 0; i < deviceEntityNameList.Count; i++)
        {
            GetEntity<EntityItem>(deviceEntityNameList[i].deviceEntityName).transform.localEulerAngles = deviceEntityNameList[i].targetRotation;

        }
    }

    /// <summary>
    /// 获取拆装设备的索引
    /// </summary>
    /// <param name="deviceName">设备名称</param>
    /// <returns></returns>
    private int GetDeviceAssemblyIndex(string deviceName)
    {
        // The first matching entry wins; the result is -1 when the name is not in the list.
        for (int i = 0; i < deviceEntityNameList.Count; i++)
        {
            if (deviceEntityNameList[i].deviceEntityName == deviceName)
            {
                return i;
            }
        }

        return -1;
    }

    private PracticeModeDeviceAssemblySceneComponent.DeviceAssemblyEntity GetDeviceAssemblyEntity(string deviceName)
    {
        foreach (var item in deviceEntityNameList)
        {
            if (item.deviceEntityName == deviceName)
            {
                return item;
            }
        }

        return null;
    }

    [AddListenerEvent]
    private Dictionary<int, float> GetAssemblyScore()
    {
        // Returns the same dictionary, not a copy, so callers see later scoring and the Clear in
        // StartAssembly.
        return assemblyScore;
    }

    public override void EndComponent()
    {

    }
}
