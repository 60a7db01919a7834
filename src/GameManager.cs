/*
 * Runs one play session of a hexagonal-board block puzzle. StartGame builds and centres the board,
 * then fills a tray of three pieces. Each placement reaches OnBlockSnapped, which counts the move
 * and calls CheckMatch. CheckMatch clears completed lines, scores combos, applies effects to cells
 * near the cleared ones and queues delayed re-checks. It then calls the beam, flat, zombie, frost
 * and princess-road helpers and ends with the stage-clear test. After that OnBlockSnapped refills
 * the tray and runs CheckGameOver. Shared fields tie the calls together: clearDelay carries the
 * latest scheduled animation time into StageClear's popup delay, and missionAnimCount staggers the
 * mission-icon animations.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// GameManager
/// </summary>
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Static handle to the live manager; it stays null until Awake runs, and a second instance's
	/// Awake replaces it.
	/// </summary>
	private static GameManager _instance = null;
	/// <summary>
	/// Read-only access to the handle set in Awake; callers that run before Awake get null.
	/// </summary>
	public static GameManager Instance
	{
		get { return GameManager._instance; }
	}

	/// <summary>
	/// Tray of pieces waiting to be placed. GenerateBlocks fills it with three, OnBlockSnapped
	/// removes the placed one, and CheckSnapBlocks reads it to decide whether any placement is
	/// still possible.
	/// </summary>
	private List<Block> blocks = new List<Block>();

	/// <summary>
	/// One MissionObject per goal shown for the stage, rebuilt by InitMission; CheckMatch treats
	/// the stage as cleared once every entry's count is zero.
	/// </summary>
	[HideInInspector]
	public List<MissionObject> missions = new List<MissionObject>();

	public Animator animBlock;
	public Animator animGameUI;
	public RectTransform boardParent;
	public RectTransform blockParent;
	public RectTransform uiPopup;
	public GameObject touchLockAll;
	public GameObject touchLockBottom;
	public Text txtMoveCount;
	public Image imgMissionFrame;
	public Image imgMoveFrame;

	public GameObject popupClear;
	/// <summary>
	/// Latest scheduled effect time, in seconds, for the current check. CheckMatch resets it to
	/// zero, and the rainbow, flat, beam, princess-road and mission-animation code raise it with
	/// Mathf.Max. StageClear waits this value plus 2 seconds before showing the clear popup.
	/// </summary>
	private float clearDelay = 0f;

	//튜토리얼
	public GameObject uiTutorial;
	public Animator animTutorial;
	/// <summary>
	/// Set by StartGame for the listed tutorial stages; while true, OnBlockSnapped advances the
	/// tutorial and the five-moves-left item shake is skipped.
	/// </summary>
	public bool isTutorial;
	/// <summary>
	/// Incremented by NextTutorial before use, so the first animation shown for a stage is step 1.
	/// </summary>
	public int tutorialStep = 0;

	//인게임
	public RectTransform missionParent;
	/// <summary>
	/// Pending delayed reload animation; GenerateBlocks kills it before scheduling a new one so
	/// that only the latest reload plays.
	/// </summary>
	private Tween twGenerateBlocks = null;
	/// <summary>
	/// Counts the mission-count coroutines started since the last player-triggered CheckMatch, and
	/// each coroutine waits longer as it grows. For example, the third decrease in one move waits 3
	/// × 0.2 = 0.6 s plus its own delay.
	/// </summary>
	private int missionAnimCount = 0;

	/// <summary>
	/// Registers this component as the shared instance before any Start or external call can use
	/// Instance.
	/// </summary>
	private void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// 게임을 시작한다.
	/// </summary>
	public void StartGame()
	{
		// Counted on every start, including restarts of the same stage.
		DGSingleton<GameData>.Instance.adPlayCount++;

		animBlock.Play(Define.ANIM_BLOCK_RELOAD_FIRST);

		//일단 모든 정보를 초기화 합니다.
		DGSingleton<GameData>.Instance.playData = new PlayData();

		//블럭 삭제
		for (int i = blocks.Count - 1; i >= 0; i--)
		{
			// Unity's overloaded == treats destroyed objects as null, so entries whose pieces were
			// already destroyed are skipped.
			if (blocks[i] != null)
			{
				Destroy(blocks[i].gameObject);
			}
		}
		blocks.Clear();

		//보드판 생성
		Stage stage = DGSingleton<GameData>.Instance.currentStageData;

		//Animations
		animGameUI.Play("HEXA - Game Open");

		//SFX
		DGSingleton<SFXManager>.Instance.PlayEffect("Start");

		// A fresh board is created on each start; StartEditorGame destroys the previous one before
		// calling in.
		GameObject objBoard = GameObject.Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_BOARD, boardParent);
		objBoard.transform.localPosition = Vector3.zero;
		objBoard.transform.localScale = Vector3.one;

		Board board = objBoard.GetComponent<Board>();
		// The board builds its cells from the stage data; the centring below reads those cells, so
		// it must run after Build.
		board.Build(stage);

		//보드를 중앙에서 표시합니다.
		DGSingleton<GameData>.Instance.board = board;

		// Sentinels for the bounding box of visible cells. If no cell is visible, the midpoint of
		// (1000, 1000) and (-1000, -1000) is zero and the board stays at the origin.
		Vector3 ptMin = new Vector3(1000f, 1000f);
		Vector3 ptMax = new Vector3(-1000f, -1000f);
		for (int i = 0; i < board.cells.Count; i++)
		{
			if (!board.cells[i].IsHidden)
			{
				ptMin = Vector3.Min(ptMin, board.cells[i].transform.localPosition);
				ptMax = Vector3.Max(ptMax, board.cells[i].transform.localPosition);
			}
		}

		// Midpoint of the visible cells' bounding box. For example, visible x from -300 to 500
		// gives a centre of 100, so the board is moved to x = -100 and the visible area sits
		// centred in boardParent.
		Vector2 ptCenter = (ptMin + ptMax) / 2f;
		board.transform.localPosition = -ptCenter;

		//보드에 넣을 블럭을 생산
		GenerateBlocks(0f);
		
		// Stages that show the tutorial overlay; the stage number is matched exactly.
		List<int> tutoTargetLevel = new List<int>();
		tutoTargetLevel.Add(1);
		tutoTargetLevel.Add(3);
		tutoTargetLevel.Add(5);
		tutoTargetLevel.Add(7);
		tutoTargetLevel.Add(8);
		tutoTargetLevel.Add(12);
		tutoTargetLevel.Add(14);
		tutoTargetLevel.Add(18);
		tutoTargetLevel.Add(21);
		tutoTargetLevel.Add(36);
		tutoTargetLevel.Add(41);
		tutoTargetLevel.Add(51);
		tutoTargetLevel.Add(61);
		if (tutoTargetLevel.Contains(DGSingleton<GameData>.Instance.stage))
		{
			isTutorial = true;
			tutorialStep = 0;

			// The overlay appears 2 seconds after start, and NextTutorial plays step 1 straight
			// away.
			DOVirtual.DelayedCall(2f, () => 
			{
				uiTutorial.SetActive(true);
				NextTutorial();
			});
		}
		else
		{
			isTutorial = false;
			uiTutorial.SetActive(false);
		}

		if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
		{
			GameScene.Instance.StopItemShake();
		}

		if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
		{
			// Logs a level-start event with the stage number to Fabric Answers, for the classic
			// mode only.
			Fabric.Answers.Answers.LogLevelStart(DGSingleton<GameData>.Instance.stage.ToString());
		}
	}

	/// <summary>
	/// Advances tutorialStep and either hides the overlay or plays the animator state named
	/// "Tutorial_{stage}_{step}". Stages 7, 12 and 36 stop after step 1, and stages 21 and 41 stop
	/// after step 2. Other tutorial stages keep requesting the next named step until the stage is
	/// cleared. Example for stage 21: the start shows step 1, the first placement shows step 2, and
	/// the second placement makes step 3, which hides the overlay.
	/// </summary>
	private void NextTutorial()
	{
		tutorialStep++;

		// A cleared stage always hides the overlay, whatever the step.
		if (DGSingleton<GameData>.Instance.playData.isCleared)
		{
			uiTutorial.SetActive(false);
		}
		else
		{
			List<int> tutoTargetLevelLimit2 = new List<int>();
			tutoTargetLevelLimit2.Add(7);
			tutoTargetLevelLimit2.Add(12);
			tutoTargetLevelLimit2.Add(36);
			// Reached after each placement in a tutorial, so tutorialStep > 1 on these stages
			// means one placement has already been made.
			if (tutoTargetLevelLimit2.Contains(DGSingleton<GameData>.Instance.stage) && tutorialStep > 1)
			{
				uiTutorial.SetActive(false);
			}
			else
			{
				List<int> tutoTargetLevelLimit3 = new List<int>();
				tutoTargetLevelLimit3.Add(21);
				tutoTargetLevelLimit3.Add(41);

				if (tutoTargetLevelLimit3.Contains(DGSingleton<GameData>.Instance.stage) && tutorialStep > 2)
				{
					uiTutorial.SetActive(false);
				}
				else
				{
					// The state name is built from the stage number and step, so each tutorial
					// step needs a matching animator state.
					animTutorial.Play(string.Format("Tutorial_{0}_{1}", DGSingleton<GameData>.Instance.stage, tutorialStep));
				}
			}
		}
	}

	/// <summary>
	/// 게임을 시작한다.
	/// </summary>
	public void StartEditorGame()
	{
		// Removes the board from an earlier editor run first, because StartGame instantiates a new
		// one without removing the old.
		if (DGSingleton<GameData>.Instance.board != null)
		{
			Destroy(DGSingleton<GameData>.Instance.board.gameObject);
		}

		txtMoveCount.text = DGSingleton<GameData>.Instance.currentStageData.move.ToString();
		// Shows the mission popup first; the game only starts when that popup closes and calls the
		// passed action.
		InitMission(() => 
		{
			this.StartGame();
		});
	}

	/// <summary>
	/// Reverses an editor run by playing the close animations and destroying the pieces still in
	/// the tray.
	/// </summary>
	public void EndEditorGame()
	{
		//Animations
		animGameUI.Play("HEXA - Game Close");
		animBlock.Play(Define.ANIM_BLOCK_HIDE);

		//블럭 삭제
		for (int i = blocks.Count - 1; i >= 0; i--)
		{
			Destroy(blocks[i].gameObject);
		}
		blocks.Clear();
	}

	/// <summary>
	/// 무작위로 3개의 블럭을 생산한다.
	/// </summary>
	public void GenerateBlocks(float delay)
	{
		//로딩전에 블럭 모두 터집니다
		for (int i = blocks.Count - 1; i >= 0; i--)
		{
			// Pieces still in the tray are told to destroy themselves with a 2-second argument;
			// they are dropped from the list straight away.
			blocks[i].DestroyBlock(2f);
		}
		blocks.Clear();

		//스테이지에 따라서 무작위 생산 블럭 범위를 조정합니다.
		List<int> allColors = new List<int>();
		// Colour pool holding six copies of each colour 0..colorMax-1; for example, colorMax 4
		// gives 24 entries. Coloured slots in the random rows draw from it in order.
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < DGSingleton<GameData>.Instance.currentStageData.colorMax; j++)
			{
				allColors.Add(j);
			}
		}
		// Shuffled once per generation, so the three random pieces draw from one shared shuffled
		// sequence.
		DGMisc.Shuffle(allColors);

		// Read position in allColors; it is shared across all three pieces, so the colour check
		// below can compare against the previous piece's last colour.
		int index = 0;
		// Builds three pieces at x = -150, 0 and 150 (from (t - 1) × 150). In each row, -1 marks
		// an empty slot and any other value is a colour group.
		for (int t = 0; t < 3; t++)
		{
			//그룹핑
			List<int> row = new List<int>();

			// Tutorial stages whose pieces are scripted: piece t has only its third slot filled,
			// with colour t.
			List<int> tutoTutoTargetLevel = new List<int>();
			tutoTutoTargetLevel.Add(1);
			tutoTutoTargetLevel.Add(2);
			tutoTutoTargetLevel.Add(4);
			tutoTutoTargetLevel.Add(5);
			tutoTutoTargetLevel.Add(6);
			tutoTutoTargetLevel.Add(8);
			tutoTutoTargetLevel.Add(9);
			tutoTutoTargetLevel.Add(10);
			tutoTutoTargetLevel.Add(51);
			tutoTutoTargetLevel.Add(61);
			if (tutoTutoTargetLevel.Contains(DGSingleton<GameData>.Instance.stage))
			{
				row = new List<int>();
				row.Add(-1);
				row.Add(-1);
				row.Add(t);
			}
			//튜토리얼 / 첫번째 블럭 예외처리
			else if (DGSingleton<GameData>.Instance.stage == 3)
			{
				// Stage 3 fills a different slot on each piece: colour 0 in slot 0, colour 1 in
				// slot 1 and colour 2 in slot 2.
				if (t == 0)
				{
					row = new List<int>();
					row.Add(0);
					row.Add(-1);
					row.Add(-1);
				}
				else if (t == 1)
				{
					row = new List<int>();
					row.Add(-1);
					row.Add(1);
					row.Add(-1);
				}
				else if (t == 2)
				{
					row = new List<int>();
					row.Add(-1);
					row.Add(-1);
					row.Add(2);
				}
			}
			//튜토리얼 / 가장 큰 블럭 예외 처리
			else
			{
				List<int> tutoTutoTargetLevel2 = new List<int>();
				tutoTutoTargetLevel2.Add(12);
				// Stage 12 gives every piece the same three colours 0, 1 and 2.
				if (tutoTutoTargetLevel2.Contains(DGSingleton<GameData>.Instance.stage))
				{
					row = new List<int>();
					row.Add(0);
					row.Add(1);
					row.Add(2);
				}
				else if (DGSingleton<GameData>.Instance.stage == 14)
				{
					row = new List<int>();
					row.Add(-1);
					row.Add(-1);
					row.Add(2);
				}
				else if (DGSingleton<GameData>.Instance.stage == 18)
				{
					row = new List<int>();
					row.Add(-1);
					row.Add(-1);
					row.Add(1);
				}
				else if (DGSingleton<GameData>.Instance.stage == 21 && DGSingleton<GameData>.Instance.playData.blockLoadCount == 0)
				{
					row = new List<int>();
					row.Add(-1);
					row.Add(-1);
					row.Add(t);
				}
				else if (DGSingleton<GameData>.Instance.stage == 36 && DGSingleton<GameData>.Instance.playData.blockLoadCount == 0 && t == 0)
				{
					row = new List<int>();
					row.Add(-1);
					row.Add(-1);
					row.Add(0);
				}
				else if (DGSingleton<GameData>.Instance.stage == 41 && DGSingleton<GameData>.Instance.playData.blockLoadCount == 0 && (t == 0 || t == 1))
				{
					row = new List<int>();
					row.Add(-1);
					row.Add(-1);
					row.Add(2);
				}
				else
				{
					// Random piece: each of the BLOCK_LINE_LIMIT slots is left empty with even
					// odds, because 500 of the 1000 values from Random.Range(0, 1000) fall below
					// 500.
					int emptyCount = 0;
					for (int i = 0; i < Define.BLOCK_LINE_LIMIT; i++)
					{
						if (UnityEngine.Random.Range(0, 1000) < 500)
						{
							row.Add(-1);
							emptyCount++;
						}
						else
						{
							if (index > 0)
							{
								// If the colour just drawn equals the previous drawn colour, it is
								// swapped for a random different one. For example, a pool reading
								// …2, 2… with colorMax 4 replaces the second 2 with 0, 1 or 3. The
								// change is written back to the pool, so the next comparison uses
								// the new value.
								if (allColors[index - 1] == allColors[index])
								{
									List<int> otherColors = new List<int>();
									for (int j = 0; j < DGSingleton<GameData>.Instance.currentStageData.colorMax; j++)
									{
										otherColors.Add(j);
									}
									otherColors.Remove(allColors[index]);
									DGMisc.Shuffle(otherColors);
									allColors[index] = otherColors[0];
								}
							}

							row.Add(allColors[index]);
							index++;
						}
					}

					// A row that came out entirely empty gets a random colour in slot 0, so every
					// random piece has at least one coloured slot.
					if (emptyCount == Define.BLOCK_LINE_LIMIT)
					{
						List<int> newColor = new List<int>();
						for (int i = 0; i < DGSingleton<GameData>.Instance.currentStageData.colorMax; i++)
						{
							newColor.Add(i);
						}
						DGMisc.Shuffle(newColor);
						row[0] = newColor[0];
					}
				}
			}

			GameObject objBlock = GameObject.Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_BLOCK, blockParent);
			// The position is set in local space under blockParent, and startPos records the same
			// point for the piece.
			objBlock.transform.localPosition = new Vector3((t - 1) * 150f, 0f);
			objBlock.transform.localScale = Vector3.one;

			Block block = objBlock.GetComponent<Block>();
			block.Build(row);
			block.startPos = new Vector2((t - 1) * 150f, 0f);

			blocks.Add(block);
		}

		// On the first load of a play, StartGame has already started the first reload animation.
		// Later loads hide the tray, then replay the reload animation after the given delay.
		if (DGSingleton<GameData>.Instance.playData.blockLoadCount > 0)
		{
			animBlock.Play(Define.ANIM_BLOCK_HIDE);
			// Cancels a reload still waiting from an earlier generation, so an older delayed call
			// cannot play over the current one.
			if (twGenerateBlocks != null && twGenerateBlocks.IsActive())
			{
				twGenerateBlocks.Kill();
			}

			twGenerateBlocks = DOVirtual.DelayedCall(delay, () => 
			{
				animBlock.Play(Define.ANIM_BLOCK_RELOAD);
			});
		}
		// Counted after the checks above, so the scripted first-load branches see zero only on the
		// first generation of a play.
		DGSingleton<GameData>.Instance.playData.blockLoadCount++;
	}

	/// <summary>
	/// Rebuilds the mission icons from the stage definition and opens the mission popup that lists
	/// them. Each flag in the mission type adds icons: Color adds one icon per colour with a
	/// positive target, and the other flags add one icon whose target is counted from the stage's
	/// cells. onClose is handed to the popup and runs when it closes.
	/// </summary>
	public void InitMission(Action onClose)
	{
		//미션 삭제
		for (int i = missions.Count - 1; i >= 0; i--)
		{
			Destroy(missions[i].gameObject);
		}
		missions.Clear();

		Stage stage = DGSingleton<GameData>.Instance.currentStageData;

		//색상
		if ((stage.mission.type & Mission.Type.Color) == Mission.Type.Color)
		{
			// The list index is the colour group, and that index is passed to BuildColor;
			// DecreaseMissionCount later matches icons by this colour group.
			for (int i = 0; i < stage.mission.colorTarget.Count; i++)
			{
				if (stage.mission.colorTarget[i] > 0)
				{
					GameObject obj = GameObject.Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_MISSION_OBJECT, missionParent);
					MissionObject mission = obj.GetComponent<MissionObject>();
					mission.BuildColor(i, stage.mission.colorTarget[i]);
					missions.Add(mission);
				}
			}
		}

		//색상감옥
		if ((stage.mission.type & Mission.Type.ColorJail) == Mission.Type.ColorJail)
		{
			// ColorJail target is the number of cells whose stage type includes ColorJail.
			int count = 0;
			for (int i = 0; i < stage.cells.Count; i++)
			{
				if (stage.HasType(i, Stage.CellType.ColorJail))
				{
					count++;
				}
			}

			GameObject obj = GameObject.Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_MISSION_OBJECT, missionParent);
			MissionObject mission = obj.GetComponent<MissionObject>();
			mission.Build(Mission.Type.ColorJail, count);
			missions.Add(mission);
		}

		//커슬
		if ((stage.mission.type & Mission.Type.Castle) == Mission.Type.Castle)
		{
			// Castle target counts loose princess cells plus jailed cells whose jail entry is
			// marked as holding a princess.
			int count = 0;
			for (int i = 0; i < stage.cells.Count; i++)
			{
				if (stage.HasType(i, Stage.CellType.Princess))
				{
					count++;
				}
				else if (stage.HasType(i, Stage.CellType.ColorJail))
				{
					// Every jail entry with this cell's index and isPrincess set adds one, so two
					// such entries for one cell count twice.
					for (int j = 0; j < stage.jail.Count; j++)
					{
						if (stage.jail[j].index == i && stage.jail[j].isPrincess)
						{
							count++;
						}
					}
				}
			}

			GameObject obj = GameObject.Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_MISSION_OBJECT, missionParent);
			MissionObject mission = obj.GetComponent<MissionObject>();
			mission.Build(Mission.Type.Castle, count);
			missions.Add(mission);
		}

		//좀비
		if ((stage.mission.type & Mission.Type.Zombie) == Mission.Type.Zombie)
		{
			int count = 0;
			for (int i = 0; i < stage.cells.Count; i++)
			{
				if (stage.HasType(i, Stage.CellType.Zombie))
				{
					count++;
				}
			}

			GameObject obj = GameObject.Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_MISSION_OBJECT, missionParent);
			MissionObject mission = obj.GetComponent<MissionObject>();
			mission.Build(Mission.Type.Zombie, count);
			missions.Add(mission);
		}

		//공주
		if ((stage.mission.type & Mission.Type.Princess) == Mission.Type.Princess)
		{
			// Princess target counts only princesses inside colour jails, matching CheckMatch,
			// which decreases it when a jail holding a princess is destroyed.
			int count = 0;
			for (int i = 0; i < stage.cells.Count; i++)
			{
				//색상감옥
				if (stage.HasType(i, Stage.CellType.ColorJail))
				{
					for (int j = 0; j < stage.jail.Count; j++)
					{
						if (stage.jail[j].index == i && stage.jail[j].isPrincess)
						{
							count++;
						}
					}
				}
			}

			GameObject obj = GameObject.Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_MISSION_OBJECT, missionParent);
			MissionObject mission = obj.GetComponent<MissionObject>();
			mission.Build(Mission.Type.Princess, count);
			missions.Add(mission);
		}

		//팝업을 엽니다 
		MissionPopup popup = DGPopup.Create<MissionPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_MISSION, uiPopup);
		// The popup receives the same icon objects, not copies made here.
		for (int i = 0; i < missions.Count; i++)
		{
			popup.AddMission(missions[i].gameObject);
		}

		// Assigned after the icons are added; the popup invokes it when it closes.
		popup.onClose = onClose;
	}

	/// <summary>
	/// How CheckMatch treats the given cell. Normal follows a placement, Hammer clears one cell's
	/// active lines outright, and Jail re-checks lines without the single-cell test. Crystal
	/// matches neither branch in CheckMatch, so it finds no lines.
	/// </summary>
	public enum CheckType
	{
		Normal,
		Hammer,
		Jail,
		Crystal,
	}
	/// <summary>
	/// Runs after each placement once the tray has been refilled. A stage that CheckMatch has
	/// already cleared is never failed. Otherwise the checks run in this order, and the first that
	/// fails ends the stage: no tray piece fits, then on zombie stages every open cell holds a
	/// zombie, then the moves are used up.
	/// </summary>
	private void CheckGameOver()
	{
		if (!DGSingleton<GameData>.Instance.playData.isCleared)
		{
			//실패인지 체크합니다.
			bool isAlive = CheckSnapBlocks();
			bool isOver = false;

			if (!isAlive)
			{
				isOver = true;
				ShowStageFailedPopup(true);
			}
			else
			{
				//좀비 미션을 체크합니다.
				if ((DGSingleton<GameData>.Instance.currentStageData.mission.type & Mission.Type.Zombie) == Mission.Type.Zombie)
				{
					// Assumed lost until an open cell (not hidden, not locked) without a zombie is
					// found.
					isOver = true;
					for (int i = 0; i < DGSingleton<GameData>.Instance.board.cells.Count; i++)
					{
						if (!DGSingleton<GameData>.Instance.board.cells[i].IsHidden && !DGSingleton<GameData>.Instance.board.cells[i].IsLocked)
						{
							//좀비가 하나도 없으면
							if (!DGSingleton<GameData>.Instance.board.cells[i].HasZombie)
							{
								isOver = false;
							}
						}
					}

					if (isOver)
					{
						ShowStageFailedPopup(true);
					}
				}
			}

			//이동 횟수 체크
			if (!isOver)
			{
				// Only checked when the other checks passed. Extra moves from the move-failed
				// popup raise the stage's move value, so later placements pass this test again.
				if (DGSingleton<GameData>.Instance.playData.moved >= DGSingleton<GameData>.Instance.currentStageData.move)
				{
					isOver = true;
					ShowMoveFailedPopup();
				}
			}

		}
	}

	//블럭 두개를 순차적으로 놓아보고 모두 안놓이는 단계라면 실패입니다.
	private bool CheckSnapBlocks()
	{
		// True as soon as any tray piece reports a valid spot; an empty tray gives false.
		for (int i = 0; i < blocks.Count; i++)
		{
			bool isSnap = blocks[i].CheckSnap();
			if (isSnap)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Resolves the board after a change at cell. It collects matched line groups and the cells
	/// they touch, then clears active lines and adds score with the combo multiplier. Next it
	/// applies jail, rainbow, crystal, frost and zombie effects around the touched cells and
	/// schedules delayed re-checks for jail and thawed cells. It then fires beams and flats, and
	/// may spread zombies and frost. Last it checks princess roads and the stage-clear state.
	/// isFirst marks the player-triggered call; delayed re-checks pass false.
	/// </summary>
	public void CheckMatch(Cell cell, bool isFirst, CheckType checkType)
	{
		// Reset on every call, including delayed re-checks, so StageClear uses the delays gathered
		// by the call that cleared the last mission.
		clearDelay = 0f;

		if (isFirst)
		{
			// Only a player-triggered check restarts the stagger; re-checks keep adding to it.
			missionAnimCount = 0;
		}

		// Set when a board-wide rainbow, a beam or a flat fires; it stops zombie and frost
		// spreading for this move.
		bool isZombieBlocked = false;

		List<List<BlockLine>> matchedLines = new List<List<BlockLine>>();
		List<Cell> parentCells = new List<Cell>();

		//타입마다 다른 체크
		if (checkType == CheckType.Normal || checkType == CheckType.Jail)
		{
			List<BlockLine> childLines = new List<BlockLine>();

			//셀프 체크
			if (checkType != CheckType.Jail)
			{
				// If at least BLOCK_LINE_LIMIT slots of this cell share slot 0's colour, the whole
				// cell counts as one matched group. Jail re-checks skip this test.
				childLines = CheckSelf(cell.blockLines[0].colorGroup, cell);
				if (childLines.Count >= Define.BLOCK_LINE_LIMIT)
				{
					matchedLines.Add(childLines);
					if (!parentCells.Contains(cell))
					{
						parentCells.Add(cell);
					}
				}
			}

			//6방향 전면
			for (int i = 0; i < Define.BLOCK_LINE_LIMIT; i++)
			{
				// For each coloured slot, lines of that colour are followed along the three axes
				// through this cell, and empty slots are skipped.
				int colorGroup = cell.blockLines[i].colorGroup;
				if (colorGroup == -1)
				{
					continue;
				}

				//수평
				childLines = CheckHorizontal(colorGroup, cell);

				//현재 타일 대입
				childLines.Add(cell.blockLines[i]);

				// Complete when the lines of this colour span at least BLOCK_LINE_LIMIT distinct
				// cells, this one included. For example, with a limit of 6, two matching cells to
				// the left and three to the right make six.
				if (GetParentCellCount(childLines) >= Define.BLOCK_LINE_LIMIT)
				{
					matchedLines.Add(childLines);

					List<Cell> cells = GetParentCells(childLines);
					for (int j = 0; j < cells.Count; j++)
					{
						if (!parentCells.Contains(cells[j]))
						{
							parentCells.Add(cells[j]);
						}
					}
				}

				//좌상 - 우하
				childLines = CheckTopLeftToBottomRight(colorGroup, cell);
				childLines.Add(cell.blockLines[i]);

				if (GetParentCellCount(childLines) >= Define.BLOCK_LINE_LIMIT)
				{
					matchedLines.Add(childLines);

					List<Cell> cells = GetParentCells(childLines);
					for (int j = 0; j < cells.Count; j++)
					{
						if (!parentCells.Contains(cells[j]))
						{
							parentCells.Add(cells[j]);
						}
					}
				}

				//우상 - 좌하
				childLines = CheckTopRightToBottomLeft(colorGroup, cell);
				childLines.Add(cell.blockLines[i]);

				if (GetParentCellCount(childLines) >= Define.BLOCK_LINE_LIMIT)
				{
					matchedLines.Add(childLines);

					List<Cell> cells = GetParentCells(childLines);
					for (int j = 0; j < cells.Count; j++)
					{
						if (!parentCells.Contains(cells[j]))
						{
							parentCells.Add(cells[j]);
						}
					}
				}
			}
		}
		else if (checkType == CheckType.Hammer)
		{
			// A hammer takes every active slot of the cell, each as its own group, whatever its
			// colour.
			for (int i = 0; i < cell.blockLines.Count; i++)
			{
				if (cell.blockLines[i].isActiveBlock)
				{
					matchedLines.Add(new List<BlockLine>() { cell.blockLines[i] });
				}
			}

			if (!parentCells.Contains(cell))
			{
				parentCells.Add(cell);
			}
		}

		//줄 삭제
		Stage stage = DGSingleton<GameData>.Instance.currentStageData;

		// The same line can appear in several groups, but only its first visit finds it active,
		// scores SCORE_LINE and counts toward the colour mission.
		int lastScore = 0;
		for (int i = 0; i < matchedLines.Count; i++)
		{
			for (int j = 0; j < matchedLines[i].Count; j++)
			{
				BlockLine childLine = matchedLines[i][j];
				if (childLine.isActiveBlock)
				{
					//미션 카운팅 (색상)
					if ((stage.mission.type & Mission.Type.Color) == Mission.Type.Color)
					{
						DecreaseMissionCount(Mission.Type.Color, childLine.transform.position, 0f, colorGroup: childLine.colorGroup);
					}

					// Deactivating here is what makes later visits to the same line skip the
					// scoring block.
					childLine.InActiveLine(true, 0f);
					lastScore += Define.SCORE_LINE;
				}
			}
		}

		//콤보
		if (matchedLines.Count > 0)
		{
			// Every call that matched anything raises the combo by one, and every such call after
			// the first multiplies the whole clear.
			DGSingleton<GameData>.Instance.playData.combo++;
			if (DGSingleton<GameData>.Instance.playData.combo > 1)
			{
				// Example: 4 lines cleared at combo 3 adds 4 × SCORE_LINE × 3.
				DGSingleton<GameData>.Instance.playData.score += lastScore * DGSingleton<GameData>.Instance.playData.combo;

				//Combo Popup
				ComboPopup popup = DGPopup.Create<ComboPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_COMBO, uiPopup);
				popup.SetCombo(DGSingleton<GameData>.Instance.playData.combo);
			}
			else
			{
				DGSingleton<GameData>.Instance.playData.score += lastScore;
			}
		}
		else
		{
			// The combo only resets on a player move that matched nothing; delayed re-checks with
			// no match leave it unchanged.
			if (isFirst)
			{
				DGSingleton<GameData>.Instance.playData.combo = 0;
			}
		}

		//셀들에 영향을 미칩니다.
		List<Cell> flatCells = new List<Cell>();
		// The lists below collect the cells handled in this call, so each effect is applied once
		// and the follow-up steps know what happened.
		List<Cell> jailCells = new List<Cell>();
		List<Cell> rainCells = new List<Cell>();
		List<Cell> zombieCells = new List<Cell>();
		List<Cell> freezeCells = new List<Cell>();
		List<Cell> frozenObjects = new List<Cell>();

		for (int i = 0; i < parentCells.Count; i++)
		{
			Cell item = parentCells[i];

			//Flat
			if (item.HasFlat && !item.HasColorJail)
			{
				if (!flatCells.Contains(item))
				{
					flatCells.Add(item);
				}
			}

			//색상감옥
			if (item.HasColorJail)
			{
				// Each call that touches a jailed cell takes one off its jail counter. The cell is
				// re-checked later whether or not the jail broke.
				item.JailCount = item.JailCount - 1;
				jailCells.Add(item);

				if (item.JailCount > 0)
				{
					item.ChangeJailColor(0f);
				}
				else
				{
					// The jail is destroyed with a flag that is true on castle stages.
					if ((stage.mission.type & Mission.Type.Castle) == Mission.Type.Castle)
					{
						item.DestroyJail(0f, true);
					}
					else
					{
						item.DestroyJail(0f, false);
					}

					frozenObjects.Add(item);

					//미션 카운팅 (색상감옥)
					if ((stage.mission.type & Mission.Type.ColorJail) == Mission.Type.ColorJail)
					{
						DecreaseMissionCount(Mission.Type.ColorJail, item.transform.position, 0f);
					}

					//미션 카운팅 (공주)
					if (item.HasJailPrincess && (stage.mission.type & Mission.Type.Princess) == Mission.Type.Princess)
					{
						// A princess freed from a jail is counted with a 3-second delay.
						DecreaseMissionCount(Mission.Type.Princess, item.transform.position, 3f);
					}
				}
			}

			// Neighbour effects apply to everything except hammer use.
			bool isApplied = true;

			//Hammer
			if (checkType == CheckType.Hammer)
			{
				// A hammer on a frozen cell only removes the frost; a zombie under it is not
				// damaged.
				if (item.IsFrozen)
				{
					item.DestroyFreeze(0f);
				}
				else if (item.HasZombie)
				{
					if (!zombieCells.Contains(item))
					{
						zombieCells.Add(item);

						item.DecreaseZombieHP(0f);

						//미션 닳소 (좀비)
						if ((stage.mission.type & Mission.Type.Zombie) == Mission.Type.Zombie)
						{
							if (item.GetZombieHP() == 0)
							{
								DecreaseMissionCount(Mission.Type.Zombie, item.transform.position, 0f);
							}
						}
					}
				}

				isApplied = false;
			}

			//Crystal
			if (item.HasCrystal && checkType == CheckType.Hammer)
			{
				item.DestroyCrystal(0f);
			}

			// Each neighbour of a cleared cell adds a rainbow hit, loses its crystal, and is
			// either thawed (queued for re-check) or has its zombie damaged.
			if (isApplied)
			{
				List<Cell> cells = item.GetAroundCells(false, false);
				for (int j = 0; j < cells.Count; j++)
				{
					//Rainbow
					if (cells[j].HasRainbow)
					{
						// rainCells keeps one rainbow from being hit twice in one call when it
						// borders several cleared cells.
						if (!rainCells.Contains(cells[j]))
						{
							Cell cellRainbow = cells[j];
							rainCells.Add(cellRainbow);

							cellRainbow.RainbowCount += 1;

							//모두 다 삭제
							if (cellRainbow.RainbowCount == 6)
							{
								cellRainbow.HasRainbow = false;

								for (int k = 0; k < DGSingleton<GameData>.Instance.board.cells.Count; k++)
								{
									Cell cellPoint = DGSingleton<GameData>.Instance.board.cells[k];

									float distance = Vector3.Distance(cell.transform.localPosition, cellPoint.transform.localPosition);
									// Delay grows with distance from the cell passed in. For
									// example, 500 units gives 2 + 500 × 0.0008 = 2.4 s.
									float delayValue = 2f + distance * 0.0008f;

									clearDelay = Mathf.Max(clearDelay, delayValue);

									if (cellPoint.IsFrozen)
									{
										cellPoint.DestroyFreeze(delayValue);

										isZombieBlocked = true;
									}
									//Zombie/////////////////////////////////////////////
									else if (cellPoint.HasZombie)
									{
										cellPoint.DecreaseZombieHP(delayValue);

										isZombieBlocked = true;

										//미션 닳소 (좀비)
										if ((stage.mission.type & Mission.Type.Zombie) == Mission.Type.Zombie)
										{
											if (cellPoint.GetZombieHP() == 0)
											{
												DecreaseMissionCount(Mission.Type.Zombie, cellPoint.transform.position, delayValue);
											}
										}
									}
									//Zombie/////////////////////////////////////////////
								}
							}
						}
					}

					//Crystal
					if (cells[j].HasCrystal)
					{
						cells[j].DestroyCrystal(0f);
					}

					//Frozen
					if (cells[j].IsFrozen)
					{
						cells[j].DestroyFreeze(0f);
						// A thawed cell is queued for a re-check. If it also holds a zombie,
						// listing it in zombieCells stops that zombie being damaged again in this
						// call.
						freezeCells.Add(cells[j]);

						if (cells[j].HasZombie)
						{
							zombieCells.Add(cells[j]);
						}
					}
					//Zombie
					else if (cells[j].HasZombie)
					{
						// Each zombie loses at most one HP per call, however many cleared cells
						// border it.
						if (!zombieCells.Contains(cells[j]))
						{
							Cell cellZombie = cells[j];
							zombieCells.Add(cellZombie);

							cellZombie.DecreaseZombieHP(0f);

							//미션 닳소 (좀비)
							if ((stage.mission.type & Mission.Type.Zombie) == Mission.Type.Zombie)
							{
								if (cellZombie.GetZombieHP() == 0)
								{
									DecreaseMissionCount(Mission.Type.Zombie, cellZombie.transform.position, 0f);
								}
							}
						}
					}
				}
			}
		}

		//색상감옥 핸들링
		for (int i = 0; i < jailCells.Count; i++)
		{
			// Locks touch on the bottom area from the first jail re-check until the last one's
			// time.
			if (i == 0)
			{
				touchLockBottom.SetActive(true);
			}

			Cell checkCell = jailCells[i];
			if (checkCell.HasColorJail)
			{
				// Re-checks run one after another, at (i + 1) × 0.8 s, and only for cells still
				// jailed when this loop runs. For example, three jail cells are re-checked at 0.8,
				// 1.6 and 2.4 s, and touch unlocks at 2.4 s.
				DOVirtual.DelayedCall((i + 1) * 0.8f, () =>
				{
					CheckMatch(checkCell, false, CheckType.Jail);
				});
			}

			// The unlock is tied to the last list entry's time, whether or not that cell still had
			// a jail.
			if (i == jailCells.Count - 1)
			{
				DOVirtual.DelayedCall((i + 1) * 0.8f, () =>
				{
					touchLockBottom.SetActive(false);
				});
			}
		}

		//Frozen 핸들링
		for (int i = 0; i < freezeCells.Count; i++)
		{
			if (i == 0)
			{
				touchLockBottom.SetActive(true);
			}

			Cell targetCell = freezeCells[i];

			// Thawed cells are re-checked in Jail mode every 0.2 s, so newly exposed lines can
			// complete; touch is locked until the last one runs.
			DOVirtual.DelayedCall((i + 1) * 0.2f, () =>
			{
				CheckMatch(targetCell, false, CheckType.Jail);
			});

			if (i == freezeCells.Count - 1)
			{
				DOVirtual.DelayedCall((i + 1) * 0.2f, () =>
				{
					touchLockBottom.SetActive(false);
				});
			}
		}

		//Flat
		List<List<BlockLine>> fireBeam = new List<List<BlockLine>>();
		// One bucket per colour, holding every matched line by its lastColorGroup. A line that
		// sits in several groups is added once for each group.
		for (int i = 0; i < stage.colorMax; i++)
		{
			fireBeam.Add(new List<BlockLine>());
		}

		for (int i = 0; i < matchedLines.Count; i++)
		{
			for (int j = 0; j < matchedLines[i].Count; j++)
			{
				// Negative colour groups are left out of the beam buckets.
				if (matchedLines[i][j].lastColorGroup >= 0)
				{
					fireBeam[matchedLines[i][j].lastColorGroup].Add(matchedLines[i][j]);
				}
			}
		}

		for (int i = 0; i < fireBeam.Count; i++)
		{
			List<Cell> cells = GetParentCells(fireBeam[i]);
			// A colour whose cleared lines touch four or more distinct cells fires a beam from the
			// checked cell.
			if (cells.Count >= 4)
			{
				//여기에 불지른다
				FireBeam(cell, cells, fireBeam[i]);

				isZombieBlocked = true;
			}
		}

		// All flat cells gathered above fire together, once per call.
		if (flatCells.Count > 0)
		{
			FireFlat(flatCells);

			isZombieBlocked = true;
		}

		//좀비 추가 
		if (isFirst && !isZombieBlocked && checkType != CheckType.Hammer && zombieCells.Count == 0)
		{
			IncreaseZombie();
		}

		//프로즌 추가
		if (isFirst && !isZombieBlocked && checkType != CheckType.Hammer && freezeCells.Count == 0)
		{
			IncreaseFrozen();
		}

		//길을 찾습니다
		if ((stage.mission.type & Mission.Type.Castle) == Mission.Type.Castle)
		{
			CheckPrincessRoad();
		}

		//성공인지 체크합니다.
		bool isFinish = true;

		//미션!!
		for (int i = 0; i < missions.Count; i++)
		{
			// The stage is finished once no mission count is above zero; with no missions at all,
			// any call reaches StageClear.
			if (missions[i].count > 0)
			{
				isFinish = false;
				break;
			}
		}

		if (isFinish)
		{
			StageClear();
		}
	}

	/// <summary>
	/// Adds at most one zombie. It shuffles the zombie cells that are neither roped nor frozen,
	/// then tries each one's neighbours in random order. The first free neighbour becomes a zombie
	/// with the source's HP, and the Zombie mission target rises by one. Returns at once after a
	/// clear.
	/// </summary>
	private void IncreaseZombie()
	{
		if (DGSingleton<GameData>.Instance.playData.isCleared)
		{
			return;
		}

		// Roped or frozen zombies cannot spread.
		List<Cell> zombieCells = new List<Cell>();
		for (int i = 0; i < DGSingleton<GameData>.Instance.board.cells.Count; i++)
		{
			if (DGSingleton<GameData>.Instance.board.cells[i].HasZombie
				&& !DGSingleton<GameData>.Instance.board.cells[i].HasRope
				&& !DGSingleton<GameData>.Instance.board.cells[i].IsFrozen)
			{
				zombieCells.Add(DGSingleton<GameData>.Instance.board.cells[i]);
			}
		}

		DGMisc.Shuffle(zombieCells);

		bool isOK = false;

		// The first placement made ends both loops through isOK, so one call places at most one
		// zombie.
		for (int i = 0; i < zombieCells.Count; i++)
		{
			Cell link = zombieCells[i];			
			List<Cell> cells = link.GetAroundCells(false, false);

			cells = DGMisc.ShuffleList(cells);

			for (int j = 0; j < cells.Count; j++)
			{
				Cell cell = cells[j];

				if (!cell.IsFrozen
					&& !cell.HasColorJail
					&& !cell.HasCrystal
					&& !cell.HasZombie
					&& !cell.HasRainbow
					&& !cell.HasPrincess
					&& !cell.HasCastle)
				{
					// A new zombie starts with its source's HP.
					cell.SetZombie(link.GetZombieHP());
					isOK = true;

					Vector2 vec = cell.transform.position - link.transform.position;
					// Direction from source to target in degrees, shifted to 0..360; for example,
					// a neighbour straight below gives -90, stored as 270.
					float angle = Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg;
					if (angle < 0f)
					{
						angle += 360f;
					}

					link.IncreaseZombie(angle);

					//Mission Count Setting
					for (int k = 0; k < missions.Count; k++)
					{
						if (missions[k].missionType == Mission.Type.Zombie)
						{
							// The target rises at once, so CheckGameOver and later checks see it;
							// the icon update follows after 0.3 s plus the stagger.
							missions[k].count += 1;
							StartCoroutine(coIncreaseMissionCount(missions[k], missions[k].count, 0.3f));

							break;
						}
					}
				}

				if (isOK)
				{
					break;
				}
			}

			if (isOK)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Spreads frost only while some cell is both zombie and frozen. One of those plays a freeze
	/// animation, then one random frozen cell freezes its first eligible neighbour, at most one per
	/// call.
	/// </summary>
	private void IncreaseFrozen()
	{
		if (DGSingleton<GameData>.Instance.playData.isCleared)
		{
			return;
		}

		List<Cell> zombieCells = new List<Cell>();
		for (int i = 0; i < DGSingleton<GameData>.Instance.board.cells.Count; i++)
		{
			// Frost spreading depends on a frozen zombie being present.
			if (DGSingleton<GameData>.Instance.board.cells[i].HasZombie && DGSingleton<GameData>.Instance.board.cells[i].IsFrozen)
			{
				zombieCells.Add(DGSingleton<GameData>.Instance.board.cells[i]);
			}
		}

		if (zombieCells.Count > 0)
		{
			DGMisc.Shuffle(zombieCells);
			zombieCells[0].AnimateZombieFreezer();

			List<Cell> freezeCells = new List<Cell>();
			for (int i = 0; i < DGSingleton<GameData>.Instance.board.cells.Count; i++)
			{
				if (DGSingleton<GameData>.Instance.board.cells[i].IsFrozen)
				{
					freezeCells.Add(DGSingleton<GameData>.Instance.board.cells[i]);
				}
			}

			if (freezeCells.Count > 0)
			{
				bool isOK = false;
				DGMisc.Shuffle(freezeCells);

				// The first eligible neighbour of a random frozen cell is frozen, and the loops
				// stop.
				for (int i = 0; i < freezeCells.Count; i++)
				{
					Cell link = freezeCells[i];
					List<Cell> cells = link.GetAroundCells(false, false);
					cells = DGMisc.ShuffleList(cells);

					for (int j = 0; j < cells.Count; j++)
					{
						Cell cell = cells[j];
						if (!cell.IsHidden
							&& !cell.IsLocked
							&& !cell.HasColorJail
							&& !cell.HasCrystal
							&& !cell.HasRainbow
							&& !cell.HasPrincess
							&& !cell.HasCastle
							&& !cell.HasRope
							&& !cell.IsFrozen)
						{
							isOK = true;
							cell.SetFrozen();
						}

						if (isOK)
						{
							break;
						}
					}

					if (isOK)
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// For each flat cell, gathers the six straight rays of cells out to the board edge. It
	/// shuffles them and picks the first ray containing a zombie, or else the first non-empty ray.
	/// Every cell on that ray is hit after a delay that grows with distance. Each hit thaws frost
	/// or damages a zombie, breaks a crystal, and clears active lines unless the cell is jailed.
	/// </summary>
	private void FireFlat(List<Cell> flatCells)
	{
		for (int i = 0; i < flatCells.Count; i++)
		{
			List<List<Cell>> dirs = new List<List<Cell>>();

			Cell cell = flatCells[i];

			//Center to Left
			List<Cell> fireArea = new List<Cell>();
			Cell nowCell = cell;

			// Follows one direction until the neighbour lookup returns null; a ray can be empty
			// when the flat cell sits on the edge.
			do
			{
				nowCell = nowCell.GetLeft(false, true);
				if (nowCell != null)
				{
					fireArea.Add(nowCell);
				}
			} while (nowCell != null);

			dirs.Add(fireArea);


			//Center to Right
			fireArea = new List<Cell>();
			nowCell = cell;

			do
			{
				nowCell = nowCell.GetRight(false, true);
				if (nowCell != null)
				{
					fireArea.Add(nowCell);
				}
			} while (nowCell != null);

			dirs.Add(fireArea);

			//Center to TopLeft
			fireArea = new List<Cell>();
			nowCell = cell;

			do
			{
				nowCell = nowCell.GetTopLeft(false, true);
				if (nowCell != null)
				{
					fireArea.Add(nowCell);
				}
			} while (nowCell != null);

			dirs.Add(fireArea);

			//Center to TopRight
			fireArea = new List<Cell>();
			nowCell = cell;

			do
			{
				nowCell = nowCell.GetTopRight(false, true);
				if (nowCell != null)
				{
					fireArea.Add(nowCell);
				}
			} while (nowCell != null);

			dirs.Add(fireArea);

			//Center to BottomLeft
			fireArea = new List<Cell>();
			nowCell = cell;

			do
			{
				nowCell = nowCell.GetBottomLeft(false, true);
				if (nowCell != null)
				{
					fireArea.Add(nowCell);
				}
			} while (nowCell != null);

			dirs.Add(fireArea);

			//Center to BottomRight
			fireArea = new List<Cell>();
			nowCell = cell;

			do
			{
				nowCell = nowCell.GetBottomRight(false, true);
				if (nowCell != null)
				{
					fireArea.Add(nowCell);
				}
			} while (nowCell != null);

			dirs.Add(fireArea);

			// Shuffled so that ties between directions are broken at random.
			dirs = DGMisc.ShuffleList(dirs);

			//방향을 고른후에 부숩니다.
			bool isZombie = false;
			List<Cell> fireDir = new List<Cell>();

			// The first ray, in shuffled order, that contains a zombie anywhere along it is
			// chosen.
			for (int j = 0; j < dirs.Count; j++)
			{
				for (int k = 0; k < dirs[j].Count; k++)
				{
					if (dirs[j][k].HasZombie)
					{
						fireDir = dirs[j];
						isZombie = true;

						break;
					}
				}

				if (isZombie)
				{
					break;
				}
			}

			//좀비가 없으면 비어있지 않은 첫 방향으로 부숩니다.
			if (!isZombie)
			{
				// With no zombie on any ray, the first non-empty ray is used; if all six are
				// empty, nothing is hit.
				for (int j = 0; j < dirs.Count; j++)
				{
					if (dirs[j].Count > 0)
					{
						fireDir = dirs[j];
						break;
					}
				}
			}

			// The flat cell's own effect is aimed at the nearest cell of the chosen ray.
			if (fireDir.Count > 0)
			{
				cell.DestroyFlat(fireDir[0].transform.localPosition, 0f);
			}

			//방향을 고른 후 해당 셀을 부숩니다.
			for (int j = 0; j < fireDir.Count; j++)
			{
				Cell nextCell = fireDir[j];

				float distance = Vector3.Distance(cell.transform.localPosition, nextCell.transform.localPosition);
				// Same distance rule as the rainbow: 2 s plus 0.0008 s per unit, so farther cells
				// are hit later.
				float delayValue = 2f + distance * 0.0008f;

				if (nextCell.IsFrozen)
				{					
					nextCell.DestroyFreeze(delayValue);
				}
				else if (nextCell.HasZombie)
				{					
					nextCell.DecreaseZombieHP(delayValue);

					//미션 닳소 (좀비)
					if (((DGSingleton<GameData>.Instance.currentStageData.mission.type & Mission.Type.Zombie) == Mission.Type.Zombie))
					{
						if (nextCell.GetZombieHP() == 0)
						{
							DecreaseMissionCount(Mission.Type.Zombie, nextCell.transform.position, delayValue);
						}
					}
				}

				if (nextCell.HasCrystal)
				{
					nextCell.DestroyCrystal(delayValue);
				}

				//Color Jail면 제외
				if (!nextCell.HasColorJail)
				{
					for (int k = 0; k < nextCell.blockLines.Count; k++)
					{
						if (nextCell.blockLines[k].isActiveBlock)
						{
							nextCell.blockLines[k].InActiveLine(true, delayValue);
						}
					}
				}

				clearDelay = Mathf.Max(clearDelay, delayValue);
			}
		}

		//SFX
		DGSingleton<SFXManager>.Instance.PlayEffect("Flat_1", 0.3f);
		// The sounds play once per call, however many flat cells fired.
		DGSingleton<SFXManager>.Instance.PlayEffect("Flat_2", 2f);
	}

	/// <summary>
	/// Fires one beam from cell at zombie or frozen cells picked at random across the board. The
	/// number of shots depends on how many distinct cells the colour's cleared lines touched: 4
	/// gives 1, 5–6 give 3, and 7 or more give 5. Each shot thaws or damages its target after a
	/// delay. If any shot hits, the colour's lines fly back to cell and a beam particle of that
	/// colour plays there.
	/// </summary>
	private void FireBeam(Cell cell, List<Cell> parentCells, List<BlockLine> matchedLines)
	{
		List<Cell> zombieCells = new List<Cell>();
		for (int i = 0; i < DGSingleton<GameData>.Instance.board.cells.Count; i++)
		{
			if (DGSingleton<GameData>.Instance.board.cells[i].HasZombie || DGSingleton<GameData>.Instance.board.cells[i].IsFrozen)
			{
				zombieCells.Add(DGSingleton<GameData>.Instance.board.cells[i]);
			}
		}

		DGMisc.Shuffle(zombieCells);

		// Example: cleared lines touching 6 cells give fireCount 3, so up to three targets.
		int fireCount = 1;
		if (parentCells.Count >= 7)
		{
			fireCount = 5;
		}
		else if (parentCells.Count >= 5)
		{
			fireCount = 3;
		}

		bool isOK = false;
		for (int i = 0; i < fireCount; i++)
		{
			// Stops early when there are fewer targets than shots.
			if (zombieCells.Count <= i)
			{
				break;
			}

			//Zombie 
			Cell target = zombieCells[i];
			// A target with a zombie is shocked, then thawed if frozen, or else loses one HP. The
			// hit lands at 1.05 s, or 2.1 s when the zombie had more than 1 HP.
			if (target.GetZombieHP() > 0)
			{
				target.AnimateZombieShock(0.6f);

				float delayValue = 1.05f;

				if (target.IsFrozen)
				{
					target.DestroyFreeze(delayValue);
				}
				else
				{
					if (target.GetZombieHP() > 1)
					{
						delayValue = 2.1f;
					}

					target.DecreaseZombieHP(delayValue);
				}

				// The trail particle leaves cell at 0.9 s and reaches the target in 0.2 s, so it
				// arrives near the 1.05 s hit.
				DOVirtual.DelayedCall(0.9f, () => 
				{
					GameObject obj = GameObject.Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_BEAM_TRAIL, DGSingleton<GameData>.Instance.board.transform);
					obj.transform.localPosition = cell.transform.localPosition;
					obj.transform.DOLocalMove(target.transform.localPosition, 0.2f);
				});

				//미션 닳소 (좀비)
				if (((DGSingleton<GameData>.Instance.currentStageData.mission.type & Mission.Type.Zombie) == Mission.Type.Zombie))
				{
					if (target.GetZombieHP() == 0)
					{
						DecreaseMissionCount(Mission.Type.Zombie, target.transform.position, delayValue);
					}
				}

				clearDelay = Mathf.Max(clearDelay, delayValue);

				isOK = true;
			}
			//Frozen
			else if (target.IsFrozen)
			{
				float delayValue = 1.05f;
				target.DestroyFreeze(delayValue);

				DOVirtual.DelayedCall(0.9f, () =>
				{
					GameObject obj = GameObject.Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_BEAM_TRAIL, DGSingleton<GameData>.Instance.board.transform);
					obj.transform.localPosition = cell.transform.localPosition;
					obj.transform.DOLocalMove(target.transform.localPosition, 0.2f);
				});

				clearDelay = Mathf.Max(clearDelay, delayValue);

				isOK = true;
			}
		}

		// The return effects and the beam only play when at least one shot found a target.
		if (isOK)
		{
			for (int i = 0; i < matchedLines.Count; i++)
			{
				BlockLine targetLine = matchedLines[i];

				//이펙트 생성
				DOVirtual.DelayedCall(0.35f, () =>
				{
					// Three copies of each line, at alpha 0.9, 0.65 and 0.4, fly to cell over 0.4,
					// 0.45 and 0.5 s with InBack easing and are destroyed when they arrive.
					for (int j = 0; j < 3; j++)
					{
						GameObject objClone = Instantiate<GameObject>(targetLine.gameObject, DGSingleton<GameData>.Instance.board.transform);
						objClone.transform.localPosition = targetLine.transform.parent.localPosition;
						objClone.SetActive(true);

						objClone.GetComponent<Image>().DOFade(0.9f - (j * 0.25f), 0f);

						objClone.transform.DOLocalMove(cell.transform.localPosition, 0.4f + (j * 0.05f)).SetEase(Ease.InBack).OnComplete(() =>
						{
							Destroy(objClone);
						});
					}
				});
			}

			GameObject obj = GameObject.Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_PARTICLE_BEAM, DGSingleton<GameData>.Instance.board.transform);

			ParticleSystemRenderer particle = obj.transform.Find("FireBlue").GetComponent<ParticleSystemRenderer>();
			// The beam colour comes from the first line's lastColorGroup, used as an index into
			// matBeam.
			particle.material = DGSingleton<SpritePool>.Instance.matBeam[matchedLines[0].lastColorGroup];

			obj.transform.localPosition = cell.transform.localPosition;
			// The beam object removes itself after 5 seconds.
			Destroy(obj, 5f);

			//SFX
			DGSingleton<SFXManager>.Instance.PlayEffect("Beam_1", 0.2f);
			DGSingleton<SFXManager>.Instance.PlayEffect("Beam_2", 0.9f);
		}
	}

	/// <summary>
	/// Finds, for each princess on the board, a clear path of road cells to an adjacent castle.
	/// When one is found, the princess runs it after the current clearDelay and the Castle mission
	/// is decreased at arrival. The castle opens, fires and closes around that time, and road-step
	/// effects are staggered along the path. clearDelay is raised to the latest arrival.
	/// </summary>
	private void CheckPrincessRoad()
	{
		List<Cell> princessCells = new List<Cell>();
		for (int i = 0; i < DGSingleton<GameData>.Instance.board.cells.Count; i++)
		{
			Cell cell = DGSingleton<GameData>.Instance.board.cells[i];
			if (cell.HasPrincess)
			{
				princessCells.Add(cell);
			}
		}

		float longClearDelay = 0f;
		for (int i = 0; i < princessCells.Count; i++)
		{
			Cell cellPrincess = princessCells[i];
			// Each princess starts a fresh search, with new road and visited lists.
			List<Cell> roads = FindCastleRoad(cellPrincess, new List<Cell>(), new List<Cell>());
			if (roads != null && roads.Count > 0)
			{
				List<Vector3> roadPoints = new List<Vector3>();
				roadPoints.Add(cellPrincess.transform.position);
				for (int j = 0; j < roads.Count; j++)
				{
					roadPoints.Add(roads[j].transform.position);
				}

				cellPrincess.RunPrincess(roadPoints, clearDelay);

				cellPrincess.SetPrincessComplete();

				//Castle 처리
				Cell castle = roads[roads.Count - 1];
				// Arrival time: 0.2 s per path point, plus 3 s if the princess broke out of a
				// jail, plus clearDelay. For example, 5 points, no jail and clearDelay 1 give 2.0
				// s.
				float castleDelay = (roadPoints.Count * 0.2f) + (cellPrincess.isPrincessJailBreak() ? 3f : 0f) + clearDelay;

				//미션 카운팅 (캐슬)
				DecreaseMissionCount(Mission.Type.Castle, castle.transform.position, castleDelay);
				// The castle opens 1 s before arrival and closes 1 s after.
				castle.CastleOpen(castleDelay - 1f);
				castle.CastleFire(castleDelay);
				castle.CastleClose(castleDelay + 1f);

				//로드에 깔아지는 이펙트 뿌림!!
				for (int j = 0; j < roads.Count; j++)
				{
					// Step effects start at 0.65 s and follow 0.2 s apart along the road, shifted
					// by the same jail and clearDelay offsets.
					roads[j].ShowRoadStepEffect(0.65f + (j * 0.2f) + (cellPrincess.isPrincessJailBreak() ? 3f : 0f) + clearDelay);
				}

				longClearDelay = Mathf.Max(longClearDelay, castleDelay);
			}
		}

		// Keeps StageClear's popup from opening before the last princess arrives.
		clearDelay = Mathf.Max(clearDelay, longClearDelay);
	}

    //DFS algorithm tree search
    private List<Cell> FindCastleRoad(Cell cell, List<Cell> roads, List<Cell> checks)
	{
		// Depth-first walk over neighbours, with roads as the current path and checks as the
		// visited set. A castle neighbour ends the search, adding the current cell and the castle.
		// Otherwise the first unvisited road neighbour free of jail, crystal, rainbow, zombie and
		// frost is appended and followed. When the last neighbour is unusable, the current cell is
		// dropped and the search resumes from the previous path cell. Returns null if no castle is
		// reached.
		List<Cell> cells = cell.GetAroundCells(false, false);

		Cell nextCell = null;
		bool castleFlag = false;
		for (int i = 0; i < cells.Count; i++)
		{
			Cell linkCell = cells[i];

			// Castle neighbours are accepted whatever their other state, and before the neighbours
			// after them are looked at.
			if (linkCell.HasCastle)
			{
				castleFlag = true;

				roads.Add(cell);
				roads.Add(linkCell);
				break;
			}
			else
			{
				//방해물이 없는 road만
				if (linkCell.HasRoad
					&& !checks.Contains(linkCell)
					&& !linkCell.HasColorJail
					&& !linkCell.HasCrystal
					&& !linkCell.HasRainbow
					&& !linkCell.HasZombie
					&& !linkCell.IsFrozen)
				{
					// Marked visited when taken, so backtracking never re-enters it.
					checks.Add(linkCell);
					roads.Add(linkCell);

					nextCell = linkCell;
					break;
				}
				else
				{
					if (!checks.Contains(linkCell))
					{
						checks.Add(linkCell);
					}

					//마지막까지 찾았는데 못찾았으면 전 위치로 돌아간다.
					if (i == cells.Count - 1)
					{
						// Dead end: the current cell leaves the path and the last remaining path
						// cell becomes the next step; with an empty path, nextCell stays null.
						roads.Remove(cell);
						if (roads.Count > 0)
						{
							nextCell = roads[roads.Count - 1];
						}
					}
				}
			}
		}

		if (castleFlag)
		{
			return roads;
		}
		else
		{
			// Recursion depth grows by one per step or backtrack, and each step marks at least one
			// more cell visited.
			if (nextCell != null)
			{
				return FindCastleRoad(nextCell, roads, checks);
			}
			else
			{
				//막 다른 길을 시작으로 다시 찾는다.
				for (int i = 0; i < cells.Count; i++)
				{
					Cell linkCell = cells[i];
					// From a dead end that is not itself a princess, the search restarts from an
					// adjacent princess with an empty path but keeps the visited set.
					if (linkCell.HasPrincess && !cell.HasPrincess)
					{
						nextCell = linkCell;
						roads.Clear();

						return FindCastleRoad(nextCell, roads, checks);
					}
				}
			}
		}

		//못찾았음... 얼음이거나 줘비가 ㅊㅐ굴했거나
		return null;
	}

	/// <summary>
	/// Decreases the first icon of the given type, matching colorGroup as well for colour missions,
	/// then animates it. The count never goes below zero, and only one icon is changed per call.
	/// </summary>
	private void DecreaseMissionCount(Mission.Type missionType, Vector3 pos, float delay, int colorGroup = -1)
	{
		for (int i = 0; i < missions.Count; i++)
		{
			if (missions[i].missionType == missionType)
			{
				//색상이라면  
				if (missionType == Mission.Type.Color)
				{
					// Colour icons of other colours are skipped so the loop can reach the right
					// one.
					if (missions[i].colorGroup != colorGroup)
					{
						continue;
					}
				}

				// A count already at zero is left unchanged and nothing is animated.
				if (missions[i].count > 0)
				{
					missions[i].count -= 1;					
					StartCoroutine(coDecreaseMissionCount(missions[i], 
						pos,
						missions[i].count, 
						delay));
				}

				// For non-colour types, the first icon of that type ends the search even when its
				// count was already zero.
				break;
			}
		}
	}

	/// <summary>
	/// Animates one decrease. The count was already lowered by the caller and is passed in for
	/// display.
	/// </summary>
	private IEnumerator coDecreaseMissionCount(MissionObject mission, Vector3 pos, int count, float delay)
	{
		missionAnimCount++;

		// Non-castle missions wait missionAnimCount × 0.2 s plus delay, then fly a copy of the
		// icon from the hit position to the mission icon. The shown count updates on arrival, and
		// reaching zero flashes the frame and plays a sound.
		if (mission.missionType != Mission.Type.Castle)
		{
			// StartCoroutine runs this up to the first yield straight away, so clearDelay is
			// raised before DecreaseMissionCount returns and StageClear sees it.
			clearDelay = Mathf.Max(clearDelay, (missionAnimCount * 0.2f) + delay);
			yield return new WaitForSeconds((missionAnimCount * 0.2f) + delay);

			GameObject objMission = GameObject.Instantiate(mission.imgMission.gameObject, blockParent);
			objMission.transform.position = pos;

			objMission.transform.DOScale(2.5f, 0.2f).SetDelay(0.2f).OnComplete(() => 
			{
				objMission.transform.DOScale(1f, 0.7f).SetEase(Ease.InCirc);
			});

			Sequence seq = DOTween.Sequence();
			seq.Append(objMission.transform.DOMove(mission.imgMission.transform.position, 1.2f).SetEase(Ease.InBack));
			seq.AppendCallback(() =>
			{
				// The flying copy grows to 2.5× after 0.2 s and shrinks back over 0.7 s while it
				// travels for 1.2 s.
				if (count >= 0)
				{
					mission.AnimateCount(count);
				}

				if (count == 0)
				{
					imgMissionFrame.color = new Color(1f, 1f, 1f, 0.5f);
					imgMissionFrame.DOFade(0f, 0.55f);

					DGSingleton<SFXManager>.Instance.PlayEffect("Mission Complete");
				}
			});
			seq.Append(objMission.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0f), 0.4f, 10, 1f));
			seq.AppendCallback(() => { Destroy(objMission); });
		}
		else
		{
			// Castle counts update at once; CheckPrincessRoad's castle animations already cover
			// the timing.
			mission.AnimateCount(count);
            yield return null;
		}
	}
	/// <summary>
	/// Shows a raised count after missionAnimCount × 0.1 s plus delay, with a punch on the icon.
	/// </summary>
	private IEnumerator coIncreaseMissionCount(MissionObject mission, int count, float delay)
	{
		missionAnimCount++;
		yield return new WaitForSeconds((missionAnimCount * 0.1f) + delay);

		mission.AnimateCount(count);
		mission.imgMission.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0f), 0.4f, 10, 1f);
	}

	/// <summary>
	/// Distinct Cell components behind the given lines, in order of first appearance; lines whose
	/// parent has no Cell are left out.
	/// </summary>
	private List<Cell> GetParentCells(List<BlockLine> lines)
	{
		List<Cell> cells = new List<Cell>();

		for (int i = 0; i < lines.Count; i++)
		{
			Cell cell = lines[i].parentObject.GetComponent<Cell>();
			if (cell != null)
			{
				if (!cells.Contains(cell))
				{
					cells.Add(cell);
				}
			}
		}

		return cells;
	}

	/// <summary>
	/// Counts distinct parent objects whether or not they carry a Cell, which is the count
	/// CheckMatch compares with BLOCK_LINE_LIMIT.
	/// </summary>
	private int GetParentCellCount(List<BlockLine> lines)
	{
		List<GameObject> parents = new List<GameObject>();
		for (int i = 0; i < lines.Count; i++)
		{
			if (!parents.Contains(lines[i].parentObject))
			{
				parents.Add(lines[i].parentObject);
			}
		}

		return parents.Count;
	}

	/// <summary>
	/// Every slot of this one cell whose colour equals colorGroup.
	/// </summary>
	private List<BlockLine> CheckSelf(int colorGroup, Cell cell)
	{
		List<BlockLine> blocks = new List<BlockLine>();
		for (int i = 0; i < cell.blockLines.Count; i++)
		{
			if (cell.blockLines[i].colorGroup == colorGroup)
			{
				blocks.Add(cell.blockLines[i]);
			}
		}

		return blocks;
	}

	/// <summary>
	/// Matching lines to the left and to the right, not counting the starting cell.
	/// </summary>
	private List<BlockLine> CheckHorizontal(int colorGroup, Cell cell)
	{
		List<BlockLine> blocks = new List<BlockLine>();

		blocks.AddRange(CheckLeft(colorGroup, cell));
		blocks.AddRange(CheckRight(colorGroup, cell));

		return blocks;
	}

	/// <summary>
	/// Steps left one cell at a time and collects every slot of the colour in each cell. It stops
	/// at the edge or at the first cell with none. Cells past such a gap are never reached.
	/// </summary>
	private List<BlockLine> CheckLeft(int colorGroup, Cell cell)
	{
		List<BlockLine> blocks = new List<BlockLine>();
		Cell nextCell = cell;

		while (nextCell != null)
		{
			bool sign = false;
			nextCell = nextCell.GetLeft(true, false);
			if (nextCell != null)
			{
				for (int i = 0; i < nextCell.blockLines.Count; i++)
				{
					if (nextCell.blockLines[i].colorGroup == colorGroup)
					{
						blocks.Add(nextCell.blockLines[i]);
						sign = true;
					}
				}
			}

			if (!sign)
			{
				break;
			}
		}

		return blocks;
	}

	private List<BlockLine> CheckRight(int colorGroup, Cell cell)
	{
		List<BlockLine> blocks = new List<BlockLine>();
		Cell nextCell = cell;

		while (nextCell != null)
		{
			bool sign = false;
			nextCell = nextCell.GetRight(true, false);
			if(nextCell != null)
			{
				for (int i = 0; i < nextCell.blockLines.Count; i++)
				{
					if (nextCell.blockLines[i].colorGroup == colorGroup)
					{
						blocks.Add(nextCell.blockLines[i]);
						sign = true;
					}
				}
			}

			if (!sign)
			{
				break;
			}
		}

		return blocks;
	}

	/// <summary>
	/// Same walk along the top-left to bottom-right axis, starting cell excluded.
	/// </summary>
	private List<BlockLine> CheckTopLeftToBottomRight(int colorGroup, Cell cell)
	{
		List<BlockLine> blocks = new List<BlockLine>();

		blocks.AddRange(CheckTopLeft(colorGroup, cell));
		blocks.AddRange(CheckBottomRight(colorGroup, cell));

		return blocks;
	}

	private List<BlockLine> CheckTopLeft(int colorGroup, Cell cell)
	{
		List<BlockLine> blocks = new List<BlockLine>();
		Cell nextCell = cell;

		while (nextCell != null)
		{
			bool sign = false;
			nextCell = nextCell.GetTopLeft(true, false);

			if (nextCell != null)
			{
				for (int i = 0; i < nextCell.blockLines.Count; i++)
				{
					if (nextCell.blockLines[i].colorGroup == colorGroup)
					{
						blocks.Add(nextCell.blockLines[i]);
						sign = true;
					}
				}
			}

			if (!sign)
			{
				break;
			}
		}

		return blocks;
	}

	private List<BlockLine> CheckBottomRight(int colorGroup, Cell cell)
	{
		List<BlockLine> blocks = new List<BlockLine>();
		Cell nextCell = cell;

		while (nextCell != null)
		{
			bool sign = false;
			nextCell = nextCell.GetBottomRight(true, false);

			if (nextCell != null)
			{
				for (int i = 0; i < nextCell.blockLines.Count; i++)
				{
					if (nextCell.blockLines[i].colorGroup == colorGroup)
					{
						blocks.Add(nextCell.blockLines[i]);
						sign = true;
					}
				}
			}

			if (!sign)
			{
				break;
			}
		}

		return blocks;
	}

	/// <summary>
	/// Same walk along the top-right to bottom-left axis, starting cell excluded.
	/// </summary>
	private List<BlockLine> CheckTopRightToBottomLeft(int colorGroup, Cell cell)
	{
		List<BlockLine> blocks = new List<BlockLine>();

		blocks.AddRange(CheckTopRight(colorGroup, cell));
		blocks.AddRange(CheckBottomLeft(colorGroup, cell));

		return blocks;
	}

	private List<BlockLine> CheckTopRight(int colorGroup, Cell cell)
	{
		List<BlockLine> blocks = new List<BlockLine>();
		Cell nextCell = cell;

		while (nextCell != null)
		{
			bool sign = false;
			nextCell = nextCell.GetTopRight(true, false);

			if (nextCell != null)
			{
				for (int i = 0; i < nextCell.blockLines.Count; i++)
				{
					if (nextCell.blockLines[i].colorGroup == colorGroup)
					{
						blocks.Add(nextCell.blockLines[i]);
						sign = true;
					}
				}
			}

			if (!sign)
			{
				break;
			}
		}

		return blocks;
	}

	private List<BlockLine> CheckBottomLeft(int colorGroup, Cell cell)
	{
		List<BlockLine> blocks = new List<BlockLine>();
		Cell nextCell = cell;

		while (nextCell != null)
		{
			bool sign = false;
			nextCell = nextCell.GetBottomLeft(true, false);

			if (nextCell != null)
			{
				for (int i = 0; i < nextCell.blockLines.Count; i++)
				{
					if (nextCell.blockLines[i].colorGroup == colorGroup)
					{
						blocks.Add(nextCell.blockLines[i]);
						sign = true;
					}
				}
			}

			if (!sign)
			{
				break;
			}
		}

		return blocks;
	}

	/// <summary>
	/// Handles a piece placed on cell, in this order: count the move and update the move display,
	/// run CheckMatch as a player move, refill the tray if empty, run CheckGameOver, then play the
	/// sound and advance the tutorial. The refill comes before the game-over check so the new
	/// pieces are tested for space.
	/// </summary>
	public void OnBlockSnapped(Cell cell, Block block)
	{
		// Taken out of the tray before the tray-empty test and CheckSnapBlocks, so the placed
		// piece is not offered again.
		blocks.Remove(block);

		DGSingleton<GameData>.Instance.playData.moved++;
		// Moves left. For example, move 20 and moved 15 give 5.
		int nextMoveNeed = DGSingleton<GameData>.Instance.currentStageData.move - DGSingleton<GameData>.Instance.playData.moved;
		txtMoveCount.text = nextMoveNeed.ToString();

		// Stops a running punch and resets the scale so repeated placements do not stack the
		// effect.
		txtMoveCount.rectTransform.DOKill();
		txtMoveCount.rectTransform.localScale = Vector3.one;
		txtMoveCount.rectTransform.DOPunchScale(new Vector3(0.5f, 0.5f, 0f), 0.4f, 10, 1f);

		imgMoveFrame.color = new Color(1f, 1f, 1f, 0.5f);
		imgMoveFrame.DOFade(0f, 0.55f);

		// Text turns red at 5 or fewer moves left, yellow at 6–10 and white above that.
		if (nextMoveNeed <= 5)
		{
			txtMoveCount.color = new Color32(255, 47, 0, 255);
		}
		else if (nextMoveNeed <= 10)
		{
			txtMoveCount.color = new Color32(255, 223, 41, 255);
		}
		else
		{
			txtMoveCount.color = new Color32(255, 255, 255, 255);
		}

		// The item shake starts exactly when 5 moves remain, in the classic mode outside
		// tutorials; extra moves stop it again.
		if (nextMoveNeed == 5)
		{
			if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
			{
				if (!isTutorial)
				{
					GameScene.Instance.StartItemShake();
				}
			}
		}

		// May call StageClear, which sets isCleared before CheckGameOver runs, so a winning last
		// move is not reported as a failure.
		CheckMatch(cell, true, CheckType.Normal);

		// A new set of three is generated only once all three have been placed.
		if (blocks.Count == 0)
		{
			GenerateBlocks(0f);
		}

		// Runs after CheckMatch and the refill.
		CheckGameOver();

		DGSingleton<SFXManager>.Instance.PlayEffect("Block");

		if (isTutorial)
		{
			NextTutorial();
		}
	}

	/// <summary>
	/// Marks the stage cleared once, closes a pending move-failed popup without running its
	/// callback and records progress. It saves the score, locks touch until clearDelay plus 2 s and
	/// then shows the clear popup and possibly a review prompt. It also logs the clear to
	/// analytics. Later calls in the same play do nothing.
	/// </summary>
	private void StageClear()
	{
		if (!DGSingleton<GameData>.Instance.playData.isCleared)
		{
			// Clearing onClose first keeps the popup's buy-moves or fail path from running as it
			// closes.
			if (DGPopup.FindPopup<FailedMovePopup>())
			{
				FailedMovePopup popMove = DGPopup.FindPopup<FailedMovePopup>();
				popMove.onClose = null;
				popMove.Close();
			}

			// Set before any popup or delayed call, so the zombie and frost spreading and
			// CheckGameOver skip the rest of this play.
			DGSingleton<GameData>.Instance.playData.isCleared = true;

			//레벨을 완료 했다면 
			if (DGSingleton<GameData>.Instance.stage >= DGSingleton<GameData>.Instance.user.Level)
			{
				if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
				{
					// Unlocks the next stage only when this stage is at or above the saved level,
					// and only in the classic mode; replaying an earlier stage changes nothing.
					DGSingleton<GameData>.Instance.user.Level = DGSingleton<GameData>.Instance.stage + 1;
					DGSingleton<GameData>.Instance.isLevelUp = true;

					DGSingleton<GameCenterManager>.Instance.ReportLeaderboard(Define.LEADER_BOARD_LEVEL, DGSingleton<GameData>.Instance.stage);
					DGSingleton<GameCenterManager>.Instance.ReportLevelAchievement(DGSingleton<GameData>.Instance.stage);

					Fabric.Crashlytics.Crashlytics.SetKeyValue(Define.LEVEL, DGSingleton<GameData>.Instance.user.Level.ToString());
				}
			}

			// Saves this play's score under "Score_" plus the stage number, replacing any earlier
			// value.
			PlayerPrefs.SetInt(string.Format("Score_{0}", DGSingleton<GameData>.Instance.stage), DGSingleton<GameData>.Instance.playData.score);

			//터치 막고	
			touchLockAll.SetActive(true);
			// Touch stays locked until the longest scheduled effect has had 2 more seconds; for
			// example, clearDelay 2.4 gives 4.4 s.
			DOVirtual.DelayedCall(clearDelay + 2f, () =>
			{
				touchLockAll.SetActive(false);
				popupClear.SetActive(true);

				//여기서 해당 레벨이 리뷰 레벨인지 확인합니다.
				if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame
					&& DGSingleton<GameData>.Instance.stage >= DGSingleton<FirebaseManager>.Instance.REVIEW_POPUP_LEVEL
					&& PlayerPrefs.GetInt(Define.KEY_REVIEWED_ID, 0) != DGSingleton<FirebaseManager>.Instance.REVIEW_POPUP_ID)
				{
					// The in-game review prompt shows in the classic mode when the stage is at or
					// above the remote threshold and the saved review id differs from the remote
					// one; otherwise the iOS native check below is tried.
					DOVirtual.DelayedCall(0.5f, () =>
					{
						GameScene.Instance.ShowReviewPopup();
					});
				}

				//여기서 해당 레벨이 iOS native 리뷰 팝업 레벨인지 확인하구
				else if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame
					&& Application.platform == RuntimePlatform.IPhonePlayer
					&& DGSingleton<GameData>.Instance.stage >= DGSingleton<FirebaseManager>.Instance.REVIEW_POPUP_IOS_NATIVE_LEVEL
					&& PlayerPrefs.GetInt(Define.KEY_IOS_NATIVE_REVIEWED_ID, 0) != DGSingleton<FirebaseManager>.Instance.REVIEW_POPUP_IOS_NATIVE_ID
					&& float.Parse(DGSingleton<DGNative>.Instance.OSVersion) >= 10.3f)
				{
					//IOS 10부터는 이안에서 1년 3회이기 때문에 이후는 처리하지 않고 보여주지 못했다면 다음으로 회피합니다.
					if (DGSingleton<FirebaseManager>.Instance.REVIEW_POPUP_IOS_NATIVE_WITH_UI)
					{
						// On iOS 10.3 or later, past the native threshold and with a new id,
						// either the game's review UI or the native prompt is shown; the id is
						// then saved so the same id never prompts again.
						DOVirtual.DelayedCall(0.5f, () =>
						{
							GameScene.Instance.ShowReviewPopup(true);
						});
					}
					else
					{
						DGSingleton<DGNative>.Instance.ShowNativeReview();
					}

					//로컬에 해당 팝업을 보여줬다고 체크합니다.
					PlayerPrefs.SetInt(Define.KEY_IOS_NATIVE_REVIEWED_ID, DGSingleton<FirebaseManager>.Instance.REVIEW_POPUP_IOS_NATIVE_ID);
				}
			});

			//레벨업
			Firebase.Analytics.Parameter[] param =
			{
					new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterLevel, DGSingleton<GameData>.Instance.stage)
				};

			// Reports the cleared stage as a level-up event and stores it as the user's Level
			// property in Firebase Analytics.
			Firebase.Analytics.FirebaseAnalytics.LogEvent(
					Firebase.Analytics.FirebaseAnalytics.EventLevelUp,
					param);
			//정렬 파라미터 유저 프로퍼티 셋팅
			Firebase.Analytics.FirebaseAnalytics.SetUserProperty(
				"Level",
				DGSingleton<GameData>.Instance.stage.ToString());

			// The Google Analytics event is skipped when no tracker instance exists.
			if (GoogleAnalyticsV4.getInstance() != null)
			{
				GoogleAnalyticsV4.getInstance().LogEvent("StageClear", DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage);
			}
		}
	}

	/// <summary>
	/// Opens the stage-failed popup. isNoPlace is true when the tray has no fitting piece or
	/// zombies fill the board, and false when the player declines extra moves.
	/// </summary>
	private void ShowStageFailedPopup(bool isNoPlace)
	{
		FailedPopup popup = DGPopup.Create<FailedPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_STAGE_FAILED, uiPopup);
		if (isNoPlace)
		{
			popup.SetAsNoPlace();
		}

		if (GoogleAnalyticsV4.getInstance() != null)
		{
			GoogleAnalyticsV4.getInstance().LogEvent("StageFail", DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage);
		}
	}

	//지정한 경우 팝업을 띄웁니다.
	private void ShowMoveFailedPopup()
	{
		//StageFailedMove
		FailedMovePopup popup = DGPopup.Create<FailedMovePopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_STAGE_FAILED_MOVE, uiPopup);

		// isOk true buys extra moves outside the editor; false shows the stage-failed popup. In
		// the editor, isOk does nothing.
		popup.onClose = (isOk) =>
		{
			if (isOk)
			{
				//Editor
				if (EditorUI.Instance != null)
				{
				}
				else
				{
					// Started with the old and new budgets before the budget itself is raised, so
					// the display counts up by one per step.
					StartCoroutine(coAnimateExtraMove(DGSingleton<GameData>.Instance.currentStageData.move, DGSingleton<GameData>.Instance.currentStageData.move + 5));
					// Five more moves: CheckGameOver compares moved with this raised value, so
					// play continues.
					DGSingleton<GameData>.Instance.currentStageData.move += 5;

					// Costs 20 gems; the same 20 is reported to the analytics calls below.
					DGSingleton<GameData>.Instance.user.GemCount -= 20;
					GameScene.Instance.RefreshText();

					if (GoogleAnalyticsV4.getInstance() != null)
					{
						GoogleAnalyticsV4.getInstance().LogEvent("ExtraMove", DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage);
					}

					//Facebook SDK
					if (Facebook.Unity.FB.IsInitialized)
					{
						var param = new Dictionary<string, object>();
						param.Add("mygame_purchased_item", "ExtraMove");
						Facebook.Unity.FB.LogAppEvent("fb_mobile_spent_credits", 20f, param);
					}

					DGSingleton<DGAnalytics>.Instance.LogSpentCredits(DGSingleton<GameData>.Instance.stage, "ExtraMove", 20);
				}
			}
			else
			{
				// Declining goes to the normal failed popup without the no-place mode.
				ShowStageFailedPopup(false);
			}
		};

		if (GoogleAnalyticsV4.getInstance() != null)
		{
			GoogleAnalyticsV4.getInstance().LogEvent("StageMoveOut", DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage);
		}
	}

	/// <summary>
	/// Counts the move display up from begin to target, one step every 0.25 s. Each step starts the
	/// next coroutine until target is reached. For example, a budget of 20 with 20 moves used shows
	/// 1, 2, 3, 4, 5 over 1.25 s.
	/// </summary>
	private IEnumerator coAnimateExtraMove(int begin, int target)
	{
		yield return new WaitForSeconds(0.25f);

		begin += 1;
		// Shows moves left, not the budget, so the used moves are subtracted at each step.
		txtMoveCount.text = (begin - DGSingleton<GameData>.Instance.playData.moved).ToString();
		txtMoveCount.rectTransform.DOScale(new Vector3(2f, 2f), 0.1f).SetLoops(2, LoopType.Yoyo);

		// The next step is a new coroutine, so each step waits 0.25 s after the previous one.
		if (begin < target)
		{
			StartCoroutine(coAnimateExtraMove(begin, target));
		}

		// Moves left rise above five again here, so the item shake started at five moves left is
		// stopped on each step in the classic mode.
		if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
		{
			GameScene.Instance.StopItemShake();
		}
	}
} //class GameManager : MonoBehaviour
