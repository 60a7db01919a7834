/*
 * Runs a level editor screen that loads the server's stage list, lets the user edit one stage's
 * board, mission flags and settings, play-tests it, and saves it back. Every stage is edited in
 * one shared Stage object, GameData.currentStageData, which the UI handlers, the board builder and
 * the save request all read and write. The normal flow is Start (or OnClickSubmitName) →
 * LoadStageList → StartEditorGame → LoadStage → GenerateBoard, and then OnCellClicked and the
 * input handlers edit the data. Each server request sends its JSON body encrypted in a "params"
 * form field and counts a reply as successful only when result_packet.status is 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class EditorUI : MonoBehaviour {

	/// <summary>
	/// Set in Awake to the most recently awoken EditorUI, so other scripts reach the editor through
	/// Instance.
	/// </summary>
	static EditorUI _instance;
	public static EditorUI Instance { get { return _instance; } }

	/// <summary>
	/// True only while LoadStage sets the mission toggles from loaded data. Setting Toggle.isOn
	/// raises the toggle's value-changed event, so SetMissionData checks this flag and returns
	/// early instead of rebuilding mission.type from toggles that are only partly set.
	/// </summary>
	bool isLoadLock = false;
	/// <summary>
	/// Maps stage id to its list entry (creator, hard). It stays null until a LoadStageList reply
	/// succeeds, and StartEditorGame, GenerateBoard and OnHardChanged dereference it without a null
	/// check.
	/// </summary>
	public Dictionary<int, StageList> stageLists;

	public RectTransform uiStage, uiEditor, uiMenu;
	public GameObject btnPlay;
	public Text txtLevel, txtLevelA, txtLevelB;

	public List<Toggle> missionToggles;
	public InputField inputMove;
	public List<GameObject> targetColors;
	public InputField inputColorMax;
	public List<InputField> inputColors;

	public List<Button> designTools;
	/// <summary>
	/// Index of the active design tool. OnCellClicked uses it to choose what a click does, and 0 is
	/// the hide/unhide tool.
	/// </summary>
	int selectedTool = 0;

	public InputField inputHard;

	public InputField inputJail;
	/// <summary>
	/// Count given to each newly placed jail. OnJailCountChanged keeps it in the range 1..10, and
	/// changing it does not affect jails that are already placed.
	/// </summary>
	int jailCount = 5;
	public Toggle tgJailPrincess;

	public GameObject popupName;
	public InputField inputName;

	public Text txtEditorMessage;

	/// <summary>
	/// Registers the singleton and marks the current game screen as the editor before any Start
	/// method runs.
	/// </summary>
	void Awake() {
		_instance = this;
		DGSingleton<GameData>.Instance.currentScreen = GameData.GameScreen.Editor;
	}

	/// <summary>
	/// A stored editor name is needed because OnClickSave sends it as the creator. Without one, the
	/// name popup is shown and the list loads only after OnClickSubmitName.
	/// </summary>
	void Start() {
		if (PlayerPrefs.HasKey("EditorName")) {
			LoadStageList();
		}
		else {
			popupName.SetActive(true);
		}
	}

	/// <summary>
	/// Puts the input fields back to their defaults (30 moves, 3 colors, hard 7, jail 5, zero color
	/// targets) and clears the toggles. It then drops the current stage, so currentStageData stays
	/// null until LoadStage's reply assigns it.
	/// </summary>
	public void ClearEditor() {
		inputMove.text = "30";
		inputColorMax.text = "3";
		inputHard.text = "7";
		for (int i = 0; i < missionToggles.Count; i++) {
			missionToggles [i].isOn = false;
		}
		for (int i = 0; i < inputColors.Count; i++) {
			inputColors [i].text = "0";
		}
		inputJail.text = "5";

		DGSingleton<GameData>.Instance.currentStageData = null;
	}

	/// <summary>
	/// Hides the stage list, shows the editor panels, and sets the title with the creator when the
	/// stage list has an entry for this stage. It then requests that stage's data.
	/// </summary>
	public void StartEditorGame() {
		uiStage.gameObject.SetActive (false);
		uiEditor.gameObject.SetActive (true);
		uiMenu.gameObject.SetActive (true);

		if (Instance.stageLists.ContainsKey(DGSingleton<GameData>.Instance.stage)) {
			txtLevel.text = string.Format ("Level {0} - Created by {1}", 
				DGSingleton<GameData>.Instance.stage, 
				Instance.stageLists[DGSingleton<GameData>.Instance.stage].creator
			);
		} else {
			txtLevel.text = string.Format ("Level {0}", 
				DGSingleton<GameData>.Instance.stage);
		}

		LoadStage ();
	}

	/// <summary>
	/// Fetches the stage list once. The busy indicator stays up until the reply arrives, and the
	/// stage picker is shown only when the reply parses as a successful list.
	/// </summary>
	void LoadStageList() {
		DGSingleton<Indicator>.Instance.Show (true);

		ShowEditorMessage ("Loading Map List...");
		string url = string.Format ("{0}/admin/load_stage_list", Define.ServerUrl);
		JSONObject body = new JSONObject (JSONObject.Type.OBJECT);
		body.AddField ("app_version", Application.version);
		WWWForm form = new WWWForm();
		form.AddField ("params", DGCipher.EncryptParam (body.Print (false)));
		// On a null response or a failed status only the indicator is hidden, so the stage picker
		// stays hidden and stageLists keeps its earlier value.
		DGSingleton<DGWWW>.Instance.POST (url, form, delegate(WWW response) {
			
			DGSingleton<Indicator>.Instance.Hide();

			if (response != null) {
				JSONObject json = new JSONObject (response.text);
				if (json != null && json.HasField("result_packet") && json["result_packet"]["status"].n == 0 
					&& json.HasField("stageList") && json["stageList"].IsArray) {

					JSONObject list = json ["stageList"];
					// The dictionary is rebuilt from scratch on each success. Dictionary.Add
					// throws if two entries share a stageId, which stops the remaining entries
					// from loading and leaves the picker hidden.
					stageLists = new Dictionary<int, StageList>();
					for (int i = 0; i < list.Count; i++) {
						StageList sl = JsonUtility.FromJson<StageList>(list[i].ToString());
						stageLists.Add(sl.stageId, sl);
					}

					uiStage.gameObject.SetActive(true);
					ShowEditorMessage ("Map List Loaded :)");
				} 
			}
		}, 10.0f);
	}

	/// <summary>
	/// Clears the old board and the inputs before the request, so stale data is never shown beside
	/// the new stage while the reply is pending.
	/// </summary>
	void LoadStage() {
		DGSingleton<Indicator>.Instance.Show (true);

		DestroyBoard ();
		ClearEditor ();

		string url = string.Format ("{0}/admin/load_stage", Define.ServerUrl);
		JSONObject body = new JSONObject (JSONObject.Type.OBJECT);
		body.AddField ("stageId", DGSingleton<GameData>.Instance.stage);
		WWWForm form = new WWWForm();
		form.AddField ("params", DGCipher.EncryptParam (body.Print (false)));
		DGSingleton<DGWWW>.Instance.POST (url, form, delegate(WWW response) {

			DGSingleton<Indicator>.Instance.Hide();

			bool isStageLoaded = false;
			if (response != null) {
				JSONObject json = new JSONObject (response.text);
				if (json != null) {
					if (json.HasField("result_packet") && json["result_packet"]["status"].n == 0 
						&& json.HasField("stageData") && json ["stageData"].HasField ("stage") && !json ["stageData"] ["stage"].IsNull) {
						// The stage JSON is read with JsonUtility, so fields in the reply that
						// Stage does not declare are ignored.
						DGSingleton<GameData>.Instance.currentStageData = JsonUtility.FromJson<Stage>(json ["stageData"] ["stage"].ToString ());

						var s = DGSingleton<GameData>.Instance.currentStageData;

						// Each mission flag set on the stage turns on its toggle, in this order:
						// Color→0, ColorJail→1, Castle→2, Zombie→3, Princess→4. For example, type
						// Color|Castle turns on toggles 0 and 2. The lock keeps the toggles'
						// value-changed handlers from rewriting mission.type partway through.
						isLoadLock = true;
						if ((s.mission.type & Mission.Type.Color) == Mission.Type.Color) {
							missionToggles [0].isOn = true;
						}
						if ((s.mission.type & Mission.Type.ColorJail) == Mission.Type.ColorJail) {
							missionToggles [1].isOn = true;
						}
						if ((s.mission.type & Mission.Type.Castle) == Mission.Type.Castle) {
							missionToggles [2].isOn = true;
						}
						if ((s.mission.type & Mission.Type.Zombie) == Mission.Type.Zombie) {
							missionToggles [3].isOn = true;
						}
						if ((s.mission.type & Mission.Type.Princess) == Mission.Type.Princess) {
							missionToggles [4].isOn = true;
						}
						isLoadLock = false;

						isStageLoaded = true;

						ShowEditorMessage ("Map Loaded :)");
					} 
				}
			}

			// Any failure, including a null response, leaves an empty new Stage. This way the
			// board below always has data to build from.
			if (!isStageLoaded) {
				DGSingleton<GameData>.Instance.currentStageData = new Stage ();
			}
			// Called inside the callback, after currentStageData is assigned, because ClearEditor
			// set it to null earlier.
			GenerateBoard (false);

		}, 10.0f);
	}

	/// <summary>
	/// With isNew it first replaces the stage with an empty one and turns off every mission toggle.
	/// In both cases it copies the stage's values into the inputs and builds a fresh board from
	/// currentStageData.
	/// </summary>
	void GenerateBoard(bool isNew) {
		DGSingleton<SFXManager>.Instance.PlayEffect ("Start");

		if (isNew) {
			DGSingleton<GameData>.Instance.currentStageData = new Stage ();
			for (int i = 0; i < missionToggles.Count; i++) {
				missionToggles [i].isOn = false;
			}
		}
		inputMove.text = DGSingleton<GameData>.Instance.currentStageData.move + "";
		inputColorMax.text = DGSingleton<GameData>.Instance.currentStageData.colorMax + "";
		// One input field is written per stored color target, so inputColors must have at least as
		// many fields as colorTarget has entries.
		for (int i = 0; i < DGSingleton<GameData>.Instance.currentStageData.mission.colorTarget.Count; i++) {
			InputField inputColor = inputColors [i];
			int colorTarget = DGSingleton<GameData>.Instance.currentStageData.mission.colorTarget [i];
			inputColor.text = colorTarget + "";
		}
		inputJail.text = "5";

		// The hard value is shown only for stages in the list. For an unlisted stage, inputHard
		// keeps whatever text it had before.
		if (Instance.stageLists.ContainsKey(DGSingleton<GameData>.Instance.stage)) {
			txtLevel.text = string.Format ("Level {0} - Created by {1}", 
				DGSingleton<GameData>.Instance.stage, 
				Instance.stageLists[DGSingleton<GameData>.Instance.stage].creator
			);
			inputHard.text = Instance.stageLists [DGSingleton<GameData>.Instance.stage].hard.ToString ();
		}

		// The board is created under GameManager's board parent, and its position and scale are
		// reset before it is built.
		GameObject obj = GameObject.Instantiate (DGSingleton<PrefabPool>.Instance.PREFAB_BOARD, GameManager.Instance.boardParent);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		Board board = obj.GetComponent<Board> ();
		board.Build (DGSingleton<GameData>.Instance.currentStageData);
		// Stored in GameData so that DestroyBoard and other scripts can find the live board.
		DGSingleton<GameData>.Instance.board = board;
		board.transform.localPosition = new Vector3 (50, -40, 0);
	}

	/// <summary>
	/// Unity's overloaded null check also treats an already destroyed board as missing, so calling
	/// this twice is harmless.
	/// </summary>
	void DestroyBoard() {
		if (DGSingleton<GameData>.Instance.board != null)
			GameObject.Destroy (DGSingleton<GameData>.Instance.board.gameObject);
	}

	/// <summary>
	/// DOKill stops the fade of any earlier message, so the new text starts fully white and fades
	/// to transparent over 3 seconds.
	/// </summary>
	void ShowEditorMessage(string str) {
		txtEditorMessage.DOKill ();
		txtEditorMessage.color = Color.white;
		txtEditorMessage.text = str;
		txtEditorMessage.DOFade (0, 3.0f);
	}

	/// <summary>
	/// Rebuilds mission.type from the toggles, one flag per toggle index. For example, with toggles
	/// [on, off, on, off, off] it sets Color and Castle and clears ColorJail, Zombie and Princess.
	/// Toggles beyond index 4 are ignored.
	/// </summary>
	void SetMissionData() {
		if (isLoadLock)
			return;

		for (int i = 0; i < missionToggles.Count; i++) {
			if (i == 0) {
				if (missionToggles [i].isOn) {
					// Turning on the color mission also rebuilds colorTarget from the first
					// colorMax color inputs. int.Parse throws if any of those fields is empty or
					// not a number.
					DGSingleton<GameData>.Instance.currentStageData.mission.type |= Mission.Type.Color;
					DGSingleton<GameData>.Instance.currentStageData.mission.colorTarget.Clear ();
					for (int j = 0; j < DGSingleton<GameData>.Instance.currentStageData.colorMax; j++) {
						DGSingleton<GameData>.Instance.currentStageData.mission.colorTarget.Add (int.Parse (inputColors [j].text));
					}
				} else {
					DGSingleton<GameData>.Instance.currentStageData.mission.type &= ~Mission.Type.Color;
				}
			}
			if (i == 1) {
				if (missionToggles [i].isOn) {
					DGSingleton<GameData>.Instance.currentStageData.mission.type |= Mission.Type.ColorJail;
				} else {
					DGSingleton<GameData>.Instance.currentStageData.mission.type &= ~Mission.Type.ColorJail;
				}
			}
			if (i == 2) {
				if (missionToggles [i].isOn) {
					DGSingleton<GameData>.Instance.currentStageData.mission.type |= Mission.Type.Castle;
				} else {
					DGSingleton<GameData>.Instance.currentStageData.mission.type &= ~Mission.Type.Castle;
				}
			}
			if (i == 3) {
				if (missionToggles [i].isOn) {
					DGSingleton<GameData>.Instance.currentStageData.mission.type |= Mission.Type.Zombie;
				} else {
					DGSingleton<GameData>.Instance.currentStageData.mission.type &= ~Mission.Type.Zombie;
				}
			}
			if (i == 4) {
				if (missionToggles [i].isOn) {
					DGSingleton<GameData>.Instance.currentStageData.mission.type |= Mission.Type.Princess;
				} else {
					DGSingleton<GameData>.Instance.currentStageData.mission.type &= ~Mission.Type.Princess;
				}
			}
		}
	}

	/// <summary>
	/// An empty name is ignored and the popup stays open. A non-empty name is saved and the stage
	/// list is loaded.
	/// </summary>
	public void OnClickSubmitName() {
		if (inputName.text.Length > 0) {
			PlayerPrefs.SetString ("EditorName", inputName.text);
			popupName.SetActive (false);
			ShowEditorMessage ("Name Saved :)");
			LoadStageList ();
		}
	}

	public void OnClickPlay() {
		// Play-testing needs at least one mission flag. mission.type is kept current by
		// SetMissionData and LoadStage.
		if (DGSingleton<GameData>.Instance.currentStageData.mission.type == Mission.Type.None) {
			ShowEditorMessage ("No Mission");
			return;
		} else {
			txtLevelA.text = string.Format ("Level {0}", DGSingleton<GameData>.Instance.stage);
			txtLevelB.text = string.Format ("Level {0}", DGSingleton<GameData>.Instance.stage);

			uiEditor.gameObject.SetActive (false);
			uiMenu.gameObject.SetActive (false);
			// The editor panels are hidden before play starts, so OnCellClicked ignores clicks
			// during the test.
			GameManager.Instance.StartEditorGame ();
		}
	}

	/// <summary>
	/// Goes back one level, based on which panel is visible. From the stage list it leaves for the
	/// main scene. From the editor it returns to the stage list and destroys the board. From a
	/// play-test it ends the game and rebuilds the board from currentStageData.
	/// </summary>
	public void OnClickEndPlay() {
		if (uiStage.gameObject.activeSelf) {
			// back to main
			DGSingleton<Indicator>.Instance.FadeScene(Define.SCENE_MAIN);
		} else if (uiEditor.gameObject.activeSelf) {
			uiEditor.gameObject.SetActive (false);
			uiMenu.gameObject.SetActive (false);
			uiStage.gameObject.SetActive (true);
			DestroyBoard ();
		} else {
			uiEditor.gameObject.SetActive (true);
			uiMenu.gameObject.SetActive (true);
			GameManager.Instance.EndEditorGame ();
			DestroyBoard ();
			// The board used in play is destroyed and rebuilt from the stage data, so the editor
			// shows the stage as it is stored.
			GenerateBoard (false);
		}
	}

	/// <summary>
	/// Replaces the current stage with an empty one on a new board. Nothing is sent to the server
	/// until OnClickSave.
	/// </summary>
	public void OnClickNew() {
		DestroyBoard ();
		GenerateBoard (true);
	}

	/// <summary>
	/// Rebuilds the mission flags from the toggles, attaches fixed tutorial cells for certain stage
	/// ids, and posts the stage with the creator name and hard value.
	/// </summary>
	public void OnClickSave() {

		// This check reads the flags as they are before the rebuild below, so a stage whose stored
		// type is None is never sent.
		if (DGSingleton<GameData>.Instance.currentStageData.mission.type == Mission.Type.None) {
			ShowEditorMessage ("No Mission");
			return;
		}

		DGSingleton<Indicator>.Instance.Show (true);

		// The type is cleared and then rebuilt only from the toggles that are on, so the saved
		// flags always match the toggles.
		DGSingleton<GameData>.Instance.currentStageData.mission.type = Mission.Type.None;

		for (int i = 0; i < missionToggles.Count; i++) {
			if (missionToggles [i].isOn) {
				if (i == 0) {
					DGSingleton<GameData>.Instance.currentStageData.mission.type |= Mission.Type.Color;
					DGSingleton<GameData>.Instance.currentStageData.mission.colorTarget.Clear ();
					for (int j = 0; j < DGSingleton<GameData>.Instance.currentStageData.colorMax; j++) {
						DGSingleton<GameData>.Instance.currentStageData.mission.colorTarget.Add (int.Parse (inputColors [j].text));
					}
				}
				if (i == 1) {
					DGSingleton<GameData>.Instance.currentStageData.mission.type |= Mission.Type.ColorJail;
				}
				if (i == 2) {
					DGSingleton<GameData>.Instance.currentStageData.mission.type |= Mission.Type.Castle;
				}
				if (i == 3) {
					DGSingleton<GameData>.Instance.currentStageData.mission.type |= Mission.Type.Zombie;
				}
				if (i == 4) {
					DGSingleton<GameData>.Instance.currentStageData.mission.type |= Mission.Type.Princess;
				}
			}
		}
			
		// tutorial data here
		DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Clear();
		// The tutorial cells are cleared above, and each listed stage id adds its own fixed
		// entries. Every other stage id is saved with no tutorial cells.
		if (DGSingleton<GameData>.Instance.stage == 1) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(9,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(11,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(23,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(36,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(25,-1,-1,2));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(40,-1,-1,2));
		}
		if (DGSingleton<GameData>.Instance.stage == 2) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(2,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(4,-1,2,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(30,-1,2,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(32,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(15,2,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(17,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(19,-1,-1,2));
		}
		if (DGSingleton<GameData>.Instance.stage == 3) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(17,1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(30,-1,0,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(32,2,2,-1));
		}
		if (DGSingleton<GameData>.Instance.stage == 4) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(22,0,0,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(23,1,1,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(32,2,2,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(37,1,1,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(39,2,2,-1));
		}
		if (DGSingleton<GameData>.Instance.stage == 5) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(43,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(30,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(32,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(47,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(16,-1,-1,2));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(18,-1,-1,2));
		}
		if (DGSingleton<GameData>.Instance.stage == 6) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(29,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(16,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(23,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(25,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(19,-1,-1,2));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(34,-1,-1,2));
		}
		if (DGSingleton<GameData>.Instance.stage == 8) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(43,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(44,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(46,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(37,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(24,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(18,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(4,-1,-1,2));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(19,-1,-1,2));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(26,-1,-1,2));
		}
		if (DGSingleton<GameData>.Instance.stage == 9) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(8,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(9,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(11,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(15,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(17,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(18,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(28,-1,-1,2));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(29,-1,-1,2));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(31,-1,-1,2));
		}
		if (DGSingleton<GameData>.Instance.stage == 10) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(7,-1,2,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(8,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(10,0,1,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(23,1,-1,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(30,-1,1,2));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(15,-1,2,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(35,-1,1,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(43,-1,1,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(58,-1,1,-1));
		}
		if (DGSingleton<GameData>.Instance.stage == 12) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(16,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(18,-1,-1,0));
		}
		if (DGSingleton<GameData>.Instance.stage == 14) {
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(0,-1,-1,2));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(2,-1,-1,2));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(4,-1,-1,2));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(5,-1,-1,2));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(7,-1,-1,2));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(8,-1,-1,2));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(18,-1,-1,2));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(19,-1,-1,2));
		}
		if (DGSingleton<GameData>.Instance.stage == 18) {
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(1,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(2,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(7,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(9,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(15,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(16,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(18,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(19,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(24,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(26,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(32,-1,-1,1));
            DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(33,-1,-1,1));
		} 
		if (DGSingleton<GameData>.Instance.stage == 21) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(23,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(31,-1,0,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(50,-1,1,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(52,-1,1,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(53,-1,1,-1));
		} 
		if (DGSingleton<GameData>.Instance.stage == 36) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(45,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(46,-1,-1,0));
		} 
		if (DGSingleton<GameData>.Instance.stage == 41) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(17,-1,2,-1));
		} 
		if (DGSingleton<GameData>.Instance.stage == 51) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(29,-1,0,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(30,-1,0,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(32,-1,0,-1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(43,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(45,-1,-1,1));
		} 
		if (DGSingleton<GameData>.Instance.stage == 61) {
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(15,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(17,-1,-1,0));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(24,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(37,-1,-1,1));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(22,-1,-1,2));
			DGSingleton<GameData>.Instance.currentStageData.tutorialCells.Add(new TutorialCell(30,-1,-1,2));
		} 

		// The stage is sent as Base64-encoded JSON inside the encrypted body. The hard value is
		// read from the input field, and int.Parse throws if that field is empty.
		string url = string.Format ("{0}/admin/save_stage", Define.ServerUrl);
		JSONObject body = new JSONObject (JSONObject.Type.OBJECT);
		body.AddField ("stageId", DGSingleton<GameData>.Instance.stage);
		body.AddField ("stageData", DGMisc.EncodeBase64(JsonUtility.ToJson (DGSingleton<GameData>.Instance.currentStageData)));
		body.AddField ("creator", PlayerPrefs.GetString ("EditorName"));
		body.AddField ("hard", int.Parse(inputHard.text));
		WWWForm form = new WWWForm();
		form.AddField ("params", DGCipher.EncryptParam (body.Print (false)));
		DGSingleton<DGWWW>.Instance.POST (url, form, delegate(WWW response) {

			DGSingleton<Indicator>.Instance.Hide();

			if (response != null) {
				JSONObject json = new JSONObject (response.text);
				// Only a status of 0 counts as a successful save. A null response shows no
				// message, and the indicator is simply hidden.
				if (json != null && json.HasField("result_packet") && json["result_packet"]["status"].n == 0) {
					Debug.Log (response.text);
					ShowEditorMessage ("Map Saved :)");
				} else {
					ShowEditorMessage ("Map Save Failed :(");
				}
			}
		}, 10.0f);
	}

	public void OnClickLoad() {
		LoadStage ();
	}

	/// <summary>
	/// Highlights only the chosen tool's button with a lighter grey (124) and sets every other
	/// button to dark grey (71).
	/// </summary>
	public void OnClickDesignTool(int toolIndex) {
		selectedTool = toolIndex;

		for (int i = 0; i < designTools.Count; i++) {
			if (i == toolIndex) {
				designTools [i].image.color = new Color32 (124, 124, 124, 255);
			} else {
				designTools [i].image.color = new Color32 (71, 71, 71, 255);
			}
		}
	}

	/// <summary>
	/// When turned on, shows one target color field for each color in play. For example, with
	/// colorMax 4, fields 0–3 are shown and the rest are hidden. When turned off, all of them are
	/// hidden.
	/// </summary>
	public void OnToggleMissionColor(bool isOn) {
		if (isOn) {
			for (int i = 0; i < targetColors.Count; i++) {
				if (i < DGSingleton<GameData>.Instance.currentStageData.colorMax) {
					targetColors [i].SetActive (true);
				} else {
					targetColors [i].SetActive (false);
				}
			}
		} else {
			for (int i = 0; i < targetColors.Count; i++) {
				targetColors [i].SetActive (false);
			}
		}
		SetMissionData ();
	}

	/// <summary>
	/// This handler and the five below all just resync the mission flags from every toggle at once.
	/// </summary>
	public void OnToggleMissionFlat(bool isOn) {
		SetMissionData ();
	}

	public void OnToggleMissionJail(bool isOn) {
		SetMissionData ();
	}

	public void OnToggleMissionCrystal(bool isOn) {
		SetMissionData ();
	}

	public void OnToggleMissionSpread(bool isOn) {
		SetMissionData ();
	}

	public void OnToggleMissionIce(bool isOn) {
		SetMissionData ();
	}

	public void OnToggleMissionPrincess(bool isOn) {
		SetMissionData ();
	}

	/// <summary>
	/// TryParse makes the handler ignore text that is empty or only partly typed, so the stored
	/// move count changes only on a valid integer.
	/// </summary>
	public void OnMoveCountChanged(string str) {
		int v;
		if (!int.TryParse (str, out v))
			return;
		DGSingleton<GameData>.Instance.currentStageData.move = v;
	}

	/// <summary>
	/// Keeps colorMax between 3 and Define.COLOR_MAX_LINIT. For example, "1" becomes 3. Max is
	/// applied last, so the lower bound of 3 wins if the limit is below 3. The clamped value is
	/// written back to the field.
	/// </summary>
	public void OnColorMaxChanged(string str) {
		int v = int.Parse (str);
		v = Mathf.Min (Define.COLOR_MAX_LINIT, v);
		v = Mathf.Max (3, v);
		DGSingleton<GameData>.Instance.currentStageData.colorMax = v;
		inputColorMax.text = v + "";

		// Target field visibility is updated only while the color mission toggle is on. Otherwise
		// the fields stay as they were.
		for (int i = 0; i < targetColors.Count; i++) {
			if (missionToggles [0].isOn) {
				if (i < DGSingleton<GameData>.Instance.currentStageData.colorMax) {
					targetColors [i].SetActive (true);
				} else {
					targetColors [i].SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds colorTarget from the first colorMax color inputs. It throws if any of those fields
	/// is not a number.
	/// </summary>
	public void OnColorTargetChanged() {
		DGSingleton<GameData>.Instance.currentStageData.mission.colorTarget.Clear ();
		for (int i = 0; i < DGSingleton<GameData>.Instance.currentStageData.colorMax; i++) {
			DGSingleton<GameData>.Instance.currentStageData.mission.colorTarget.Add (int.Parse (inputColors [i].text));
		}
	}

	/// <summary>
	/// Clamps the hard value to 1..7 (for example, "9" becomes 7) and stores it on the listed stage
	/// entry if one exists. The value that is saved is read from inputHard, which holds the clamped
	/// value.
	/// </summary>
	public void OnHardChanged(string str) {
		int v = int.Parse (str);
		v = Mathf.Min (7, v);
		v = Mathf.Max (1, v);
		if (Instance.stageLists.ContainsKey(DGSingleton<GameData>.Instance.stage))
			Instance.stageLists [DGSingleton<GameData>.Instance.stage].hard = v;
		inputHard.text = v + "";
	}

	/// <summary>
	/// Clamps to 1..10. For example, "0" becomes 1 and "15" becomes 10.
	/// </summary>
	public void OnJailCountChanged(string str) {
		int v = int.Parse (str);
		v = Mathf.Min (10, v);
		v = Mathf.Max (1, v);
		jailCount = v;
		inputJail.text = v + "";
	}

	/// <summary>
	/// Applies the selected tool to one cell, keeps the stage's zombie and jail lists in step with
	/// the cell, and then records the cell's type in the stage data.
	/// </summary>
	public void OnCellClicked(Cell cell) {
		
		// Clicks are ignored unless the editor panel is visible, which excludes both the stage
		// list and play-testing.
		if (!uiEditor.gameObject.activeSelf)
			return;

		// Tool 0 toggles whether the cell is hidden (shown at alpha 0.2) and always strips all of
		// the cell's contents, whichever way it toggled.
		if (selectedTool == 0) {
			// inactive
			if (cell.IsHidden) {
				cell.IsHidden = false;
				cell.canvasGroup.alpha = 1.0f;
			} else {
				cell.IsHidden = true;
				cell.canvasGroup.alpha = 0.2f;
			}
			cell.DestroyFlat (Vector3.zero, 0);
			cell.DestroyJail (0, false);
			cell.DestroyCrystal (0);
			cell.HasRainbow = false;
			cell.HasRoad = false;
			cell.DestroyZombie (0);
			cell.IsFixed = false;
			cell.IsLocked = false;
			cell.DestroyFreeze (0);
			cell.DestroyRope (0);
			cell.DestroyCastle ();
			cell.DestroyPrincess ();
			
		} else {
			// standard
			if (cell.IsHidden) {
				// Every other tool first unhides the cell, so content is never placed on a cell
				// that is hidden.
				cell.IsHidden = false;
				cell.canvasGroup.alpha = 1.0f;
			}

			if (selectedTool == 1) {
				// Locking a cell strips all of its contents, so a locked cell holds nothing.
				// Unlocking it restores nothing.
				cell.IsLocked = !cell.IsLocked;
				if (cell.IsLocked) {
					cell.DestroyFlat (Vector3.zero, 0);
					cell.DestroyJail (0, false);
					cell.DestroyCrystal (0);
					cell.HasRainbow = false;
					cell.HasRoad = false;
					cell.DestroyZombie (0);
					cell.IsFixed = false;
					cell.DestroyFreeze (0);
					cell.DestroyRope (0);
					cell.DestroyCastle ();
					cell.DestroyPrincess ();
				}

			} else if (selectedTool == 2) {
				cell.IsFixed = !cell.IsFixed;

			} else if (selectedTool == 3) {
				// A crystal is placed only on an unlocked cell that has no rainbow, princess,
				// castle, jail or zombie. Otherwise the click does nothing.
				if (cell.HasCrystal) {
					cell.DestroyCrystal (0);
				} else {
					if (!cell.HasRainbow)
						if (!cell.HasPrincess)
							if (!cell.HasCastle)
								if (!cell.HasColorJail)
									if (!cell.HasZombie)
										if (!cell.IsLocked)
											cell.SetCrystal ();
				}

			} else if (selectedTool == 4) {
				if (cell.HasFlat) {
					cell.DestroyFlat (Vector3.zero, 0);
				} else {
					cell.SetFlat ();
				}

			} else if (selectedTool == 5) {
				if (cell.HasRainbow) {
					cell.HasRainbow = false;
				} else {
					if (!cell.HasPrincess)
						if (!cell.HasCastle)
							if (!cell.HasColorJail)
								if (!cell.HasCrystal)
									if (!cell.HasZombie)
										if (!cell.IsLocked)
											cell.HasRainbow = true;
				}

			} else if (selectedTool == 6 || selectedTool == 7) {
				// Clicking a zombie cell removes both the zombie and its entry in the list.
				// Placing one first removes any stale entry for the same index, so each cell has
				// at most one zombie entry. Tool 6 gives 1 hp and tool 7 gives 2 hp.
				if (cell.HasZombie) {
					cell.DestroyZombie (0);
					for (int i = 0; i < DGSingleton<GameData>.Instance.currentStageData.zombie.Count; i++) {
						if (DGSingleton<GameData>.Instance.currentStageData.zombie [i].index == cell.Index) {
							DGSingleton<GameData>.Instance.currentStageData.zombie.RemoveAt (i);
							break;
						}
					}
				} else {
					for (int i = 0; i < DGSingleton<GameData>.Instance.currentStageData.zombie.Count; i++) {
						if (DGSingleton<GameData>.Instance.currentStageData.zombie [i].index == cell.Index) {
							DGSingleton<GameData>.Instance.currentStageData.zombie.RemoveAt (i);
							break;
						}
					}

					Zombie z = new Zombie ();
					z.index = cell.Index;
					if (selectedTool == 6) {
						z.hp = 1;
					} else if (selectedTool == 7) {
						z.hp = 2;
					}
					DGSingleton<GameData>.Instance.currentStageData.zombie.Add (z);
					cell.SetZombie (z.hp);
				}

			} else if (selectedTool == 7 || selectedTool == 8) {
				// princess
				if (cell.HasPrincess) {
					cell.DestroyPrincess ();
				} else {
					// A newly placed princess starts its idle animation, so it is shown animated
					// while editing.
					cell.SetPrincess ();
					cell.GetPrincessAvatar ().GetComponent <Animator> ().Play ("HEXA - PrincessIdle");
				}
				
			} else if (selectedTool == 9) {
				if (cell.HasCastle) {
					cell.DestroyCastle ();
				} else {
					// A castle is placed only on a cell with no lock, crystal, rainbow, zombie,
					// princess or jail.
					if (!cell.IsLocked)
						if (!cell.HasCrystal)
							if (!cell.HasRainbow)
								if (!cell.HasZombie)
									if (!cell.HasPrincess)
										if (!cell.HasColorJail)
											cell.SetCastle ();
				}

			} else if (selectedTool == 10) {
				cell.HasRoad = !cell.HasRoad;

			} else if (selectedTool == 11) {
				// A rope can be added only to a cell that already has a zombie. Clicking a rope
				// cell removes the rope.
				if (cell.HasRope) {
					cell.DestroyRope (0);
				} else {
					if (cell.HasZombie)
						cell.SetRope ();
				}

			} else if (selectedTool == 12) {
				// Freezing also requires a zombie on the cell. Clicking a frozen cell thaws it.
				if (cell.IsFrozen) {
					cell.DestroyFreeze (0);
				} else {
					if (cell.HasZombie)
						cell.SetFrozen ();
				}

			} else if (selectedTool == 13) {
				if (cell.HasColorJail) {
					cell.DestroyJail (0, false);

					for (int i = 0; i < DGSingleton<GameData>.Instance.currentStageData.jail.Count; i++) {
						if (DGSingleton<GameData>.Instance.currentStageData.jail [i].index == cell.Index) {
							DGSingleton<GameData>.Instance.currentStageData.jail.RemoveAt (i);
							break;
						}
					}
				} else {
					// A new jail takes the current jailCount and princess toggle, and any earlier
					// entry for the same index is replaced. For example, with jailCount 7 the cell
					// and its entry both hold count 7.
					cell.SetColorJail (tgJailPrincess.isOn);
					cell.JailCount = jailCount;

					for (int i = 0; i < DGSingleton<GameData>.Instance.currentStageData.jail.Count; i++) {
						if (DGSingleton<GameData>.Instance.currentStageData.jail [i].index == cell.Index) {
							DGSingleton<GameData>.Instance.currentStageData.jail.RemoveAt (i);
							break;
						}
					}

					Jail j = new Jail ();
					j.count = jailCount;
					j.index = cell.Index;
					j.isPrincess = tgJailPrincess.isOn;
					DGSingleton<GameData>.Instance.currentStageData.jail.Add (j);
				}
			} 
		}
		// Drops list entries for any zombie or jail that the tool removed indirectly, for example
		// when tools 0 or 1 strip the cell, so the lists match the board.
		if (!cell.HasZombie)
			DGSingleton<GameData>.Instance.currentStageData.zombie.RemoveAll (z => z.index == cell.Index);
		if (!cell.HasColorJail)
			DGSingleton<GameData>.Instance.currentStageData.jail.RemoveAll (j => j.index == cell.Index);
		// Writes the cell's type into the stage's cells array at the cell's index, which requires
		// cells to have an entry at that index.
		DGSingleton<GameData>.Instance.currentStageData.cells[cell.Index] = (int)cell.GetCellType ();
	}
}
