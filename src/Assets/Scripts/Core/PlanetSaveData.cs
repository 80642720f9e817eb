using System;
using UnityEngine;
/// <summary>
/// Unity serializes the public fields by name, so renaming one drops values already saved under the
/// old name.
/// </summary>
[Serializable]
public class PlanetSaveData
{
    /// <summary>
    /// Флаг был ли пройден Этап на планете(полностью все задания).
    /// </summary>
    public bool isDone;
    /// <summary>
    /// Статичтика результатов Этапа на планете
    /// </summary>
    public TableOfResults.ResultsOnLevel stats;
    public string lastSceneName;
    public int lastSavedPoint;
}
[Serializable]
public class SateliteMiningInfo
{
    public string name;
    public string lastMinigDate;
    public bool isConquered;
}
