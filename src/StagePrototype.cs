/*
 * Serializable data for one stage: its id, its inclusive subject level range and its subject cap.
 */
using UnityEngine;
using System;
[Serializable]
public class StagePrototype
{
    public int stageId;
    public int stageMinLevel;
    public int stageMaxLevel;
    public int maxSubjCount;
}
