/*
 * A serializable pair of a spawn point and the paths leaving it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Path;

[Serializable]
public class SpawnItem
{
    public Transform spawnPoint;
    public List<HOPath> pathList;
}
