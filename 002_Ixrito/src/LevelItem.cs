using System;
using System.Collections.Generic;

/// <summary>
/// One level entry. Every field is kept as a string, including the numeric-looking O1 and O2, which
/// default to "0". Settings and Lock are separate objects.
/// </summary>
[Serializable]
public class LevelItem
{
    public string Path = "";
    public string Section = "";
    public string Name = "";
    public string Prize1 = "";
    public string PriceName1 = "";
    public string Prize2 = "";
    public string PriceName2 = "";
    public string Prize3 = "";
    public string PriceName3 = "";
    public string O1 = "0";
    public string O2 = "0";
    public string trail1 = "";
    public string trail2 = "";
    public string unlock = "";
    public string LevelLead = "";
    public string LeaderboardIndex = "";
    public string Hard = "";

    public LevelSettings Settings;
    public Ixrito.Persistence.ItemLock Lock;
}

[Serializable]
public class LevelLead
{
    public int Level;
    public int Lead;
}

[Serializable]
public class LevelList
{
    public List<LevelItem> Levels;

    public int Tutorial = 6;
    public int Min = 6;
    public int Max = 18;
    public double Multiplier1 = 0.5;
    public double Multiplier2 = 0.83f;
    public double Multiplier3 = 1;
    public double Multiplier4 = 1.5;

    public bool TestMode = false;
}
