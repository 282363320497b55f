using System;
using System.Collections.Generic;
using DltFramework;
using UnityEngine;

/// <summary>
/// The device's parts in split order, each with its default (assembled) pose.
/// </summary>
public class DeviceSplitSceneComponent : SceneComponent
{
    /// <summary>
    /// 设备拆分信息类
    /// </summary>
    [Serializable]
    public class DeviceSplitEntity
    {
        public string deviceEntityName;
        public string deviceToolTipEntityName;
        public List<string> highEntityNameList;
        public Vector3 defaultPosition;
        public Vector3 defaultRotation;
    }

    public List<DeviceSplitEntity> deviceEntityNameList = new List<DeviceSplitEntity>();

    public override void StartComponent()
    {
    }

    /// <summary>
    /// Puts every listed part back at its default pose.
    /// </summary>
    [AddListenerEvent]
    private void DeviceSplitInit()
    {
        foreach (var item in deviceEntityNameList)
        {
            GetEntity<EntityItem>(item.deviceEntityName).transform.localPosition = item.defaultPosition;
            GetEntity<EntityItem>(item.deviceEntityName).transform.localEulerAngles = item.defaultRotation;
        }
    }

    public override void EndComponent()
    {
    }
}
