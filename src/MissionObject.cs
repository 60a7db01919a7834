/*
 * Displays one mission goal as an icon with a remaining count. BuildColor sets up a colour goal
 * tinted with a block colour from SpritePool. Build sets up the other goal types with their own
 * sprite, untinted and at native size. AnimateCount then updates the number as progress is made,
 * and at zero swaps the number for a completion mark and plays a sound.
 */
using DG;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MissionObject : MonoBehaviour 
{
    public Mission.Type missionType = Mission.Type.Color;
    public int count = 0;

    public Image imgMission;
    public Text txtCount;
    public int colorGroup = -1;

    public GameObject completeMark;
    

    public Sprite spMissionColor;
    public Sprite spMissionJail;
    public Sprite spMissionCastle;
    public Sprite spMissionIce;
    public Sprite spMissionPrincess;
    

    // Use this for initialization
    void Start ()
    {
        
    }

    

    /// <summary>
    /// colorGroup must be a valid index into SpritePool.blockColors; it selects the tint for the
    /// colour icon.
    /// </summary>
    public void BuildColor(int colorGroup, int count)
    {
        missionType = Mission.Type.Color;
        this.colorGroup = colorGroup;
        imgMission.sprite = spMissionColor;
        imgMission.color = SpritePool.Instance.blockColors[colorGroup];
        txtCount.text = count.ToString();
        this.count = count;
    }

    /// <summary>
    /// Types other than the four checked keep whatever sprite was already set. The colour is reset
    /// to white so that a tint from an earlier BuildColor does not remain.
    /// </summary>
    public void Build(Mission.Type missionType, int count)
    {
        this.missionType = missionType;

        if(missionType == Mission.Type.ColorJail)
        {
            imgMission.sprite = spMissionJail;            
        }        
        else if(missionType == Mission.Type.Castle)
        {
            imgMission.sprite = spMissionCastle;
        }
        else if(missionType == Mission.Type.Zombie)
        {
            imgMission.sprite = spMissionIce;
        }
        else if (missionType == Mission.Type.Princess)
        {
            imgMission.sprite = spMissionPrincess;
        }

        imgMission.SetNativeSize();
        imgMission.color = Color.white;
        txtCount.text = count.ToString();
        this.count = count;

        if(missionType == Mission.Type.Color)
        {           
        }
        else
        {
            // Every non-Color type moves the count label 64 units to the right of its anchor.
            txtCount.rectTransform.anchoredPosition = new Vector2(64, 0);
        }
    }

    /// <summary>
    /// Only the label changes here; the count field keeps the value from Build. At zero, the number
    /// is hidden in favour of the completion mark.
    /// </summary>
    public void AnimateCount(int count)
    {
        txtCount.text = count.ToString();

        if(count == 0)
        {
            completeMark.SetActive(true);
            txtCount.gameObject.SetActive(false);

            

            SFXManager.Instance.PlayEffect("Star", 0.75f);
            
        }
    }  

}
