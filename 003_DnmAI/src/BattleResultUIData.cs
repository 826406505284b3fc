/*
 * Plain holder for a win flag and three integer point totals.
 */
using UnityEngine;

public class BattleResultUIData
{
    public bool bWin = false;
    public int hurtPoints = 0;
    public int killPoints = 0;
    public int findPoints = 0;
}
