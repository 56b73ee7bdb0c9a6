/*
 * Serializable save record holding the star count for one level.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelSaveData
{
    [SerializeField] private int _stars;

    public LevelSaveData(int stars) { _stars = stars; }

    public int Stars { get { return _stars; } set { _stars = value; } }
}
