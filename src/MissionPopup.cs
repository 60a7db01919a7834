/*
 * Shows the current stage number and one localized line for each mission kind set in the stage's
 * mission flags, filling the txtMission slots in order. onClose is a one-shot callback run by
 * Close, which the back button also calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;

public class MissionPopup : DGPopup
{
    public Animator anim;
    public Action onClose;
    public GridLayoutGroup grid;

    public Text txtLevel;
    public List<Text> txtMission;

    public override void Start()
    {
        base.Start();

        txtLevel.text = string.Format("Level {0}", DGSingleton<GameData>.Instance.stage);

        DGSingleton<SFXManager>.Instance.PlayEffect("MissionPopup");

        int index = 0;
        // Mission.Type is tested as bit flags, and each set flag fills the next free Text slot and
        // advances index. A stage with Color and Castle uses slots 0 and 1, with no gap for the
        // unset ColorJail. txtMission needs as many entries as flags can be set at once, up to
        // five here; slots past the last set flag are left unchanged.
        if ((DGSingleton<GameData>.Instance.currentStageData.mission.type & Mission.Type.Color) == Mission.Type.Color)
        {
            txtMission[index].text = LocalizationManager.GetTermTranslation("Mission_Color");
            txtMission[index].gameObject.SetActive(true);
            index++;
        }

        if ((DGSingleton<GameData>.Instance.currentStageData.mission.type & Mission.Type.ColorJail) == Mission.Type.ColorJail)
        {
            txtMission[index].text = LocalizationManager.GetTermTranslation("Mission_JailBreak");
            txtMission[index].gameObject.SetActive(true);
            index++;
        }

        if ((DGSingleton<GameData>.Instance.currentStageData.mission.type & Mission.Type.Castle) == Mission.Type.Castle)
        {
            txtMission[index].text = LocalizationManager.GetTermTranslation("Mission_Castle");
            txtMission[index].gameObject.SetActive(true);
            index++;
        }

        if ((DGSingleton<GameData>.Instance.currentStageData.mission.type & Mission.Type.Zombie) == Mission.Type.Zombie)
        {
            txtMission[index].text = LocalizationManager.GetTermTranslation("Mission_Zombie");
            txtMission[index].gameObject.SetActive(true);
            index++;
        }

        if ((DGSingleton<GameData>.Instance.currentStageData.mission.type & Mission.Type.Princess) == Mission.Type.Princess)
        {
            txtMission[index].text = LocalizationManager.GetTermTranslation("Mission_Princess");
            txtMission[index].gameObject.SetActive(true);
            index++;
        }
    }

    public void AddMission(GameObject mission)
    {
        // Instantiates a copy of the given object under the grid, whose GridLayoutGroup lays it
        // out; the passed object itself is not moved.
        GameObject.Instantiate(mission, grid.transform);
    }

    public override void Close()
    {
        // onClose is cleared after it runs, so a second Close does not invoke it again.
        if (onClose != null)
        {
            onClose();
            onClose = null;
        }

        base.Close();
    }

    public override void OnBackButtonPressed()
    {
        Close();
    }
}
