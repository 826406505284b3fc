/*
 * A persistent effect record whose n_VALUE and f_VALUE are summed per effect id.
 */
using Creature;
using UnityEngine;
using DnmAI;

public class EffKeep
{
    public int n_EFFECT_KEEP;
    public int n_VALUE;
    public float f_VALUE;
    public float f_ADDVALUE;  //百分比類累加的值專用
}
