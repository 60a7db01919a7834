/*
 * Serializable stage layout. Each board cell is an int of CellType flags, stored row by row, next
 * to the color count, jails, zombies, mission, move limit and tutorial hints. The constructor
 * builds a Normal board with the last cell of each odd row Hidden. HasType tests one flag at a
 * cell index.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Stage
{
    /// <summary>
    /// Flags combine within a cell, so Fixed | Crystal is stored as 2 + 16 = 18.
    /// </summary>
    [System.Flags]
    public enum CellType
    {
        Normal = 0,
        Hidden = 1,
        Fixed  = 1 << 1,
        Flat   = 1 << 2,
        ColorJail = 1 << 3,
        Crystal = 1 << 4,
        Rainbow = 1 << 5,
        Road = 1 << 6,
        Zombie = 1 << 7,
        Locked = 1 << 8,
        Princess = 1 << 9,
        Castle = 1 << 10,
        Freeze = 1 << 11,
        Rope = 1 << 12,
    }

    public List<int> cells;
    public int colorMax = 3;
    public List<Jail> jail = new List<Jail>();
    public List<Zombie> zombie = new List<Zombie>();
    public Mission mission = new Mission();
    public int move = 30;
    public List<TutorialCell> tutorialCells = new List<TutorialCell>();

    public Stage()
    {
        cells = new List<int>();
        for(int i = 0; i < Define.BOARD_SIZE_Y; ++i)
        {
            for(int j = 0; j < Define.BOARD_SIZE_X; ++j)
            {
                // The last column of each odd row is hidden; with a width of 9, index 17 (row 1,
                // column 8) would be Hidden.
                if(i % 2 == 1 && j == Define.BOARD_SIZE_X - 1)
                {
                    cells.Add((int)CellType.Hidden);
                }
                else
                {
                    cells.Add((int)CellType.Normal);
                }
            }
        }
    }

    public bool HasType(int index, CellType cellType)
    {
        // An index at or past the end returns false. Asking for Normal (0) is true for any
        // existing cell, since x & 0 == 0.
        if(cells.Count > index && (cells[index] & (int)cellType) == (int)cellType)
        {
            return true;
        }

        return false;
    }
}

[System.Serializable]
public class Mission
{
    /// <summary>
    /// Mission types are flags too, so one stage can combine several goals.
    /// </summary>
    [System.Flags]
    public enum Type
    {
        None = 0,
        Color = 1,
        ColorJail = 2,
        Castle = 4,
        Zombie = 8,
        Princess = 16,
    }
    public Type type;
    public List<int> colorTarget = new List<int>();
}

[System.Serializable]
public class Jail
{
    public int index;
    public bool isPrincess;
    public int count;
}

[System.Serializable]
public class Zombie
{
    public int index;
    public int hp;
}

[System.Serializable]
public class TutorialCell
{
    public int index;
    /// <summary>
    /// The three lines default to -1, and the constructor overwrites all three.
    /// </summary>
    public List<int> lines = new List<int>() { -1, -1, -1, };

    public TutorialCell(int index, int line1, int line2, int line3)
    {
        this.index = index;
        lines[0] = line1;
        lines[1] = line2;
        lines[2] = line3;
    }
}
