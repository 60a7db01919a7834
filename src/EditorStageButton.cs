/*
 * Sets up one level-editor stage button from EditorUI's stageLists. Build shows the level, the
 * creator or a dash, and up to seven difficulty markers. It restyles the button only when its made
 * or not-made state changes. A click stores the level in GameData and PlayerPrefs, then starts the
 * editor game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class EditorStageButton : MonoBehaviour
{
	public enum Type
	{
		None,
		Made
	}

	public Button button;
	public Text txtLevel;
	public Text txtCreator;
	public int level;
	public GameObject anim;

	public List<GameObject> hards;

	private Type lastStageType;

	public void Build(int level)
	{
		// A level of zero or less leaves the button unchanged.
		if (level > 0)
		{
			this.level = level;
			txtLevel.text = level.ToString();

			Type stageType = Type.None;
			
			// Made
			if (EditorUI.Instance.stageLists.ContainsKey(level) && !string.IsNullOrEmpty(EditorUI.Instance.stageLists[level].creator))
			{
				stageType = Type.Made;
				
				txtCreator.text = EditorUI.Instance.stageLists[level].creator;
			}
			// not Made
			else
			{
				stageType = Type.None;

				txtCreator.text = "-";
			}
			
			for (int i = 0; i < 7; i++)
			{
				// Markers 0 to hard-1 are lit, so hard 3 lights three of seven; hards needs at
				// least seven entries.
				if (EditorUI.Instance.stageLists.ContainsKey(level) && i < EditorUI.Instance.stageLists[level].hard)
					hards[i].SetActive(true);
				else
					hards[i].SetActive(false);
			}
			
			// lastStageType starts as None, so a first Build of an unmade level skips this block
			// and keeps the prefab's own look.
			if (stageType != lastStageType)
			{
				if (stageType == Type.Made)
				{
					button.image.sprite = SpritePool.Instance.spStageCurrent;
					button.interactable = true;
					txtLevel.gameObject.SetActive(true);
					txtLevel.color = new Color32(146, 76, 0, 255);
					anim.SetActive(true);
				} 
				else
				{
					button.image.sprite = SpritePool.Instance.spStageClear;
					button.interactable = true;
					txtLevel.gameObject.SetActive(true);
					txtLevel.color = new Color32(255, 255, 255, 255);
					anim.SetActive(false);
				}

				lastStageType = stageType;
			}
		}
	}

	public void OnClick()
	{
		GameData.Instance.stage = this.level;
		PlayerPrefs.SetInt("EDITOR_LAST_EDIT", this.level);
		EditorUI.Instance.StartEditorGame();
	}
}
