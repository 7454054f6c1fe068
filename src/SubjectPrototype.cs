using UnityEngine;
using System;
/// <summary>
/// One creature level: its income per second, its prices and the coins a drop of it can pay.
/// </summary>
[Serializable]
public class SubjectPrototype
{
    public int level;
    public string name;
    public float subjIncome;
    public float baseCoinPrice;
    public int baseGemPrice;
    public string storeIcon;
    public string prefab;
    public PercentGroup coinOdds;
}
