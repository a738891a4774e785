/*
 * Serializable named list of transforms, exposed read-only as a set of shadow positions.
 */
using UnityEngine;
using System;

[Serializable]
public class ShadowPositionsStructure{
    public string _name;
    public Transform[] _shadowPositions;

    public Transform[] ShadowPositions { get { return _shadowPositions; } }
}
