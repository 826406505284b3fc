/*
 * Declares the script key names and the ScriptData field layouts, where ScriptIndex gives each
 * field's position. AttackArmorScript reads an ARMOR value at index 1 and a percentage at index 2.
 */
using UnityEngine;

public class ScriptName
{
    public const string HP = "HP";
    public const string ATK = "ATK";
    public const string DEF = "DEF";
    public const string ATK_ARMOR = "ATK_ARMOR";
}

public class ATKScript : ScriptData
{
    [ScriptIndex(1)]
    public float percentage;
}

public class DEFScript : ScriptData
{
    [ScriptIndex(1)]
    public float percentage;
}

public class HPScript : ScriptData
{
    [ScriptIndex(1)]
    public float percentage;
}

public class ImmuneScript : ScriptData
{
    [ScriptIndex(1)]
    public float[] values;
}

public class AttackArmorScript : ScriptData
{
    [ScriptIndex(1)]
    public ARMOR armor;

    [ScriptIndex(2)]
    public float percentage;
}
