/*
 * A trigger record built for keep effect id 24 and keyed by n_VALUE.
 */
using Creature;
using UnityEngine;
using DnmAI;

public class EffTrigger
{
    public int n_EFFECT_KEEP;
    public int n_VALUE;
}
