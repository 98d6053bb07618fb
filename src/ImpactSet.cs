/*
 * Serializable Inspector data that pairs a surface tag with an impact prefab and a list of sound
 * IDs.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ImpactSet
{
    public string surfaceTag = "Floor_Stone";
    public GameObject impactPrefab;
    public List<string> soundIDs;
}
