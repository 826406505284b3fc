/*
 * Base type for game events; it carries only a public name string.
 */
using UnityEngine;

public class GameEvent
{
    public string name;
}
