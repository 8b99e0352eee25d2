/*
 * Plain data for one level: its number, description, mode, boss flag and a jagged integer grid.
 */
using UnityEngine;

public class LevelData
{
    public int level;
    public string description;
    public int mode;
    public bool IsBoss;
    public int[][] levels;
}
