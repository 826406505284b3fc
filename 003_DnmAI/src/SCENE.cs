/*
 * Declares a constant-data row: the strings s_MODLE_ID, s_MOB_JOYIN, s_FX_BOSS_IN and s_MUSIC,
 * with ints for mobs, bosses and two RUN groups.
 */
using Galnevia.Common;

public class SCENE : ConstDataRow<SCENE>
{
    public int n_ID;
    public string s_MODLE_ID;
    public string s_MOB_JOYIN;
    public int n_MOB_ID_1;
    public int n_MOB_ID_2;
    public int n_MOB_ID_3;
    /// <summary>
    /// n_MOB_ID_ runs from 1 to 3, while n_MOB_BORN runs from 1 to 6.
    /// </summary>
    public int n_MOB_BORN1;
    public int n_MOB_BORN2;
    public int n_MOB_BORN3;
    public int n_MOB_BORN4;
    public int n_MOB_BORN5;
    public int n_MOB_BORN6;
    public int n_MOB_HIDE_NUM;
    public int n_MOVE_TIME;
    public int n_BOSS_ID;
    public int n_RATE;
    public int n_BOSS_ID_2;
    public int n_RATE_2;
    public int n_BOSS_CUTIN;
    public int n_BOSS_IN_TYPE;
    public int n_MOB_BORN_NUM;
    public int n_VALUE;
    public string s_FX_BOSS_IN;
    public int n_RUN_SING_TIME;
    public int n_FX_BOSS_RUN;
    /// <summary>
    /// RUN1 and RUN2 each hold TYPE, three VALUEs and METHOD, which is five ints per group.
    /// </summary>
    public int n_RUN1_TYPE;
    public int n_RUN1_VALUE1;
    public int n_RUN1_VALUE2;
    public int n_RUN1_VALUE3;
    public int n_RUN1_METHOD;
    public int n_RUN2_TYPE;
    public int n_RUN2_VALUE1;
    public int n_RUN2_VALUE2;
    public int n_RUN2_VALUE3;
    public int n_RUN2_METHOD;
    public string s_MUSIC;
}
