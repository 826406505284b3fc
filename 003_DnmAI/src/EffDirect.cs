/*
 * One direct effect record; its interval timer starts at zero seconds, and AddOnceEff sets the
 * timer's total from n_INTERVAL_EOT.
 */
using Creature;
using UnityEngine;
using DnmAI;

public class EffDirect
{
    public int n_ID;
    public int n_EFFECT_DIRECT;
    public float f_EFFECT_VALUE_X;
    public int n_EFFECT_VALUE_Y;
    public float f_EXTRA_BONUS_X;
    public int n_AGAINST;
    public int n_EXTEND;
    public int n_INTERVAL_EOT;
    public CCountDownTimer m_InterValTimer;

    public EffDirect()
    {
        m_InterValTimer = new CCountDownTimer(0.0f);
    }
}
