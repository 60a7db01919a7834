/*
 * Builds the board's cells from stage data in row-major order, with alternate rows shifted half a
 * cell to stagger them. Outside the editor, cells start inactive and visible ones appear at random
 * moments within 0.5s. After 1s, cells with roads reset their road effect. Tutorial cells then get
 * their lines prefilled or cleared.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Board : MonoBehaviour
{
    public RectTransform cellParent;
    public List<Cell> cells = new List<Cell>();

    public void Build(Stage stageData)
    {
        // Each cell is 105 units wide by 90 tall.
        Vector2 cellSize = new Vector2(105 * 1f, 90 * 1f);
        
        for (int y = 0; y < Define.BOARD_SIZE_Y; y++)
        {
            for (int x = 0; x < Define.BOARD_SIZE_X; x++)
            {
                // Row-major index; for example, if BOARD_SIZE_X were 8, cell (x=3, y=2) would be
                // 19.
                int cell_num = (y * Define.BOARD_SIZE_X) + x;
                // isOdd is true for rows 0, 2, 4 and so on. Rows where it is false are shifted
                // right by half a cell (52.5).
                bool isOdd = (y % 2) == 0;
                GameObject objCell = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_BOARD_CELL, cellParent);
                objCell.name = string.Format("Cell {0}", cell_num);
                // x starts at minus half the board width and steps 105 per column; y starts at
                // plus half the board height and steps down 90 per row. With 8 columns, row 1
                // column 0 gives x = -420 + 0 + 52.5 = -367.5.
                objCell.transform.localPosition = new Vector3((cellSize.x * (Define.BOARD_SIZE_X * -0.5f)) + (cellSize.x * x) + (isOdd == false ? cellSize.x / 2 : 0),
                      (cellSize.y * (Define.BOARD_SIZE_Y * 0.5f)) - (cellSize.y * y));
                objCell.transform.localScale = Vector3.one;

                Cell cell = objCell.GetComponent<Cell>();
                cell.Index = cell_num;
                cell.IndexX = x;
                cell.IndexY = y;
                cell.IsOdd = isOdd;
                cell.Build((Stage.CellType)stageData.cells[cell_num]);
                cells.Add(cell);

                // In the editor every cell stays active, and hidden cells are faded to 0.2 alpha;
                // elsewhere every cell starts inactive.
                if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.Editor)
                {
                    if (cell.IsHidden)
                    {
                        cell.canvasGroup.alpha = 0.2f;
                    }
                }
                else
                {
                    objCell.SetActive(false);
                }
                // Non-hidden cells are switched on after a random 0–0.5s delay, so outside the
                // editor hidden cells never appear.
                if (!cell.IsHidden)
                {
                    float time = Random.Range(0, 0.5f);
                    DOVirtual.DelayedCall(time, () =>
                    {
                        objCell.SetActive(true);
                    });
                }
            }
        }

        // The 1s delay outlasts the longest 0.5s reveal delay, so road effects reset after every
        // visible cell is shown.
        DOVirtual.DelayedCall(1f, () =>
        {
            for(int i=0;i<cells.Count;i++)
            {
                //1초후 빈 자리 칸이 확정이 됨..
                if(cells[i].HasRoad)
                {
                    cells[i].ResetRoadEffect();
                }
            }
        });

        //튜토리얼 칸들 설정
        for (int cell = 0; cell < stageData.tutorialCells.Count; cell++)
        {
            TutorialCell tutorialCellData = stageData.tutorialCells[cell];
            // tutorialCellData.index is a row-major cell index, and its lines list needs an entry
            // for every block line of that cell.
            Cell selectedCell = cells[tutorialCellData.index];
            for (int l = 0; l < selectedCell.blockLines.Count; l++)
            {
                if (tutorialCellData.lines[l] >= 0)
                {
                    selectedCell.blockLines[l].ActiveLine(tutorialCellData.lines[l], DGSingleton<SpritePool>.Instance.blockColors[tutorialCellData.lines[l]]);
                }
                else
                {
                    // A negative entry clears the line without spawning a destroy effect.
                    selectedCell.blockLines[l].InActiveLine(false);
                }
            }
        }
    }
}
