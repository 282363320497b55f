using DG.Tweening;
using DltFramework;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

/// <summary>
/// Scene-side half of the normal-run screen: shows or hides entities and the effect animation for
/// NormalRun.
/// </summary>
public class NormalRunSceneComponent : SceneComponent
{
    private Transform hrq_fm_pj_1;
    private Transform hrq_fm_pj_4;
    private Animation animation;
    
    public override void StartComponent()
    {
    }
    [AddListenerEvent]
    public async void OnInit()
    {
        // The normal-run screen shows model A in place of model B; OnEnd reverses this.
        DisplayEntity(false,"TypeOfModelB");
        DisplayEntity(true,"TypeOfModelA");
    }
    public override void EndComponent()
    {
    }
    
    [AddListenerEvent]
    private void OpenEffect()
    {
        // Running hides these parts and shows the effect objects, and CloseEffect reverses both.
        DisplayEntity(false, "wk_js_a1","wk_jt_a_a1","wk_jt_b_a1","wk_qg_b_as_a1","wk_qg_a_as_a1");
        DisplayEntity(true,"WFSYSJ_effect_new","WFSYSJ_effect_center");
        GetEntity<LoopAnima>("EffectAniControl").enabled = true;
    }

    [AddListenerEvent]
    private void CloseEffect()
    {
        DisplayEntity(true, "wk_js_a1","wk_jt_a_a1","wk_jt_b_a1","wk_qg_b_as_a1","wk_qg_a_as_a1");
        GetEntity<LoopAnima>("EffectAniControl").enabled = false;
        DisplayEntity(false, "WFSYSJ_effect_new","WFSYSJ_effect_center");
    }

    [AddListenerEvent]
    private void OnEnd()
    {
        // Calling CloseEffect first restores the parts and stops the effect even if the user left
        // while running.
        CloseEffect();
        
        DisplayEntity(true,"TypeOfModelB");
        DisplayEntity(false,"TypeOfModelA");
    }
}
