/*
 * Renders items exactly as PocketItemRenderer does, adding nothing of its own.
 */
using UnityEngine;

public class UseItemRenderer : PocketItemRenderer { }
