/*
 * Serializable settings for one object pool: its name, prefab and maximum instance count.
 */
using UnityEngine;
using System;


[Serializable]
public class ObjectPoolInfo{
  public string poolName;
  public GameObject prefab;
  public int maxInstanceCount;
}
