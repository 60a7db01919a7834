/*
 * Lets the player drag a colored piece over the board and drop it onto a cell. On pointer down it
 * records where the piece was grabbed and lifts it 100 units, and dragging keeps that grab point
 * and lift. On release it takes the first board cell whose center lies inside the piece and asks
 * that cell to accept the piece. In tutorial stages it also checks which cell the current step
 * allows. On success the piece is handed to the cell, tweened onto it and destroyed; otherwise it
 * is tweened back to startPos.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Block : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>
    /// Moved by the drag handlers and also used as the hit area when looking for the cell under the
    /// piece on release.
    /// </summary>
    public RectTransform rectTransform;
    public List<BlockLine> blockLines;
    /// <summary>
    /// Local position the piece tweens back to when a drop fails or the app pauses.
    /// </summary>
    public Vector2 startPos;
    /// <summary>
    /// Hidden by DestroyBlock before the piece's lines are cleared.
    /// </summary>
    public Image touchArea;

    /// <summary>
    /// Pointer position minus the piece's local position at pointer down, in the parent's local
    /// space; OnDrag subtracts it so the grabbed point stays under the pointer.
    /// </summary>
    private Vector2 dragOffset;

    private void Start()
    {
        // Pulses once: it scales up to 1.2 over 0.15s and back again (two yoyo loops), after a
        // 0.3s delay.
        transform.DOScale(1.2f, 0.15f).SetLoops(2, LoopType.Yoyo).SetDelay(0.3f);
    }
    private void OnApplicationPause(bool isPause)
    {
        if(isPause)
        {
            // If the app pauses mid-drag, the current input module is deactivated and the piece
            // returns to startPos, so it does not stay lifted away from its slot.
            EventSystem.current.currentInputModule.DeactivateModule();
            SnapToStartPos();
        }
    }

    public void Build(List<int> colorGroups)
    {
        for(int i=0;i< Define.BLOCK_LINE_LIMIT;i++)
        {
            if(colorGroups[i]>=0)
            {
                blockLines[i].ActiveLine(colorGroups[i], DGSingleton<SpritePool>.Instance.blockColors[colorGroups[i]]);
            }
        }
    }

    void SnapToBoard(Vector3 distance)
    {
        // The offset is applied relatively (SetRelative) as a world-space move, and the piece's
        // object is destroyed when the 0.1s tween ends.
        transform.DOMove(distance, 0.1f).SetRelative().OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    void SnapToStartPos()
    {
        // This is a local-space tween, so startPos is in the parent's coordinates.
        transform.DOLocalMove(startPos, 0.1f);
    }

    /// <summary>
    /// 이 블럭을 보드 칸에 놓을 수 있으면 true
    /// </summary>
    public bool CheckSnap()
    {
        // Scans every board cell and returns at the first one that accepts this piece; an empty
        // cell list gives false. Unlike OnPointerUp, it ignores where the piece is and does not
        // filter out hidden or locked cells.
        Board board = DGSingleton<GameData>.Instance.board;
        Cell selectedCell = null;
        for (int i = 0; i < board.cells.Count; i++)
        {
            selectedCell = board.cells[i];
            if(selectedCell.CheckSnap(this))
            {
                return true;
            }
        }
        return false;
    }

    public void DestroyBlock(float delay)
    {
        touchArea.gameObject.SetActive(false);
        for (int i = 0; i < blockLines.Count; i++)
        {
            if (blockLines[i].isActiveBlock)
            {
                // With delay 0, each active line hides its image at once, and its destroy effect
                // spawns when the zero-delay call fires.
                blockLines[i].InActiveLine(true, 0f);
            }
        }
        // The piece is moved up to its grandparent and then destroyed after delay seconds.
        transform.SetParent(transform.parent.parent);
        Destroy(gameObject, delay);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 localPosition;
        // Converts the pointer's screen position into the parent's local space through
        // Camera.main, the same conversion OnDrag uses, so the offset and later positions share
        // one space.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), eventData.position, Camera.main, out localPosition);
        dragOffset = localPosition - new Vector2(transform.localPosition.x, transform.localPosition.y);
        // The 100-unit lift is applied here and again on each drag, so the piece does not jump
        // when dragging begins. Example: pointer at (50,0) and piece at (40,0) give an offset of
        // (10,0); dragging to (80,20) places the piece at (70,120).
        rectTransform.anchoredPosition = rectTransform.anchoredPosition + new Vector2(0, 100);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), eventData.position, Camera.main, out localPosition);
        localPosition -= dragOffset;
        rectTransform.anchoredPosition = localPosition + new Vector2(0,100);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        bool isFound = true;
        Vector3 distance = Vector3.zero;

        Board board = DGSingleton<GameData>.Instance.board;
        Cell selectedCell = null;
        for (int i = 0; i < board.cells.Count; i++)
        {
            selectedCell = board.cells[i];
            // Each cell center is projected to the screen and tested against the piece's rect. The
            // first covered cell in list order decides the drop, so when several are covered the
            // lowest index wins.
            Vector2 cellScreenPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, selectedCell.transform.position);

            isFound = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, cellScreenPosition, Camera.main);
            if(isFound)
            {
                // A hidden or locked cell under the piece cancels the drop at once.
                if (selectedCell.IsHidden || selectedCell.IsLocked)
                {
                    isFound = false;
                    SnapToStartPos();
                    break;
                }

                // If the covered cell refuses the piece, it goes home. Either way the search stops
                // at the first covered cell.
                if (!selectedCell.CheckSnap(this))
                {
                    isFound = false;
                    SnapToStartPos();
                }
                break;
            }
        }

        // isFound is true only if a covered cell accepted the piece; otherwise no center lay
        // within the piece or the cell refused it.
        if (isFound)
        {
            bool isSnap = false;
            //튜토리얼판인 경우..
            if (GameManager.Instance.isTutorial)
            {
                // For example, in stage 1 at step 2, only cell 30 accepts the piece, and a drop on
                // cell 29 returns it home.
                if (DGSingleton<GameData>.Instance.stage == 1)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 10) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 2 && selectedCell.Index != 30) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 3 && selectedCell.Index != 33) { SnapToStartPos(); isSnap = true; }
                }
                if (DGSingleton<GameData>.Instance.stage == 3)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 30) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 2 && selectedCell.Index != 17) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 3 && selectedCell.Index != 32) { SnapToStartPos(); isSnap = true; }
                }
                else if (DGSingleton<GameData>.Instance.stage == 5)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 36) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 2 && selectedCell.Index != 39) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 3 && selectedCell.Index != 17) { SnapToStartPos(); isSnap = true; }
                }
                else if (DGSingleton<GameData>.Instance.stage == 8)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 45) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 2 && selectedCell.Index != 31) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 3 && selectedCell.Index != 11) { SnapToStartPos(); isSnap = true; }
                }
                else if (DGSingleton<GameData>.Instance.stage == 12)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 17) { SnapToStartPos(); isSnap = true; }
                }
                else if (DGSingleton<GameData>.Instance.stage == 14)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 15) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 2 && selectedCell.Index != 11) { SnapToStartPos(); isSnap = true; }
                }
                else if (DGSingleton<GameData>.Instance.stage == 18)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 8) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 2 && selectedCell.Index != 25) { SnapToStartPos(); isSnap = true; }
                }
                else if (DGSingleton<GameData>.Instance.stage == 21)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 38) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 2 && selectedCell.Index != 51) { SnapToStartPos(); isSnap = true; }
                }
                else if (DGSingleton<GameData>.Instance.stage == 36)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 44) { SnapToStartPos(); isSnap = true; }
                }
                else if (DGSingleton<GameData>.Instance.stage == 41)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 16) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 2 && selectedCell.Index != 18) { SnapToStartPos(); isSnap = true; }
                }
                else if (DGSingleton<GameData>.Instance.stage == 51)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 31) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 2 && selectedCell.Index != 44) { SnapToStartPos(); isSnap = true; }
                }
                else if (DGSingleton<GameData>.Instance.stage == 61)
                {
                    if (GameManager.Instance.tutorialStep == 1 && selectedCell.Index != 16) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 2 && selectedCell.Index != 31) { SnapToStartPos(); isSnap = true; }
                    else if (GameManager.Instance.tutorialStep == 3 && selectedCell.Index != 37) { SnapToStartPos(); isSnap = true; }
                }
            }
            // The cell takes the piece first, then the world offset from piece to cell is measured
            // before the tween starts, and GameManager is notified last.
            if (!isSnap)
            {
                selectedCell.Snap(this);
                distance = (selectedCell.transform.position - transform.position);
                SnapToBoard(distance);
                GameManager.Instance.OnBlockSnapped(selectedCell, this);
            }
        }
        else
        {
            // Also runs after a refusal above has already started the same return tween.
            SnapToStartPos();
        }
    }
}
