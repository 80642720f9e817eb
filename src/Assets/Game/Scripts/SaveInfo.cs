/*
 * Serializable record of one player save: per-planet data, current map level, resource totals,
 * satellite mining entries, ship upgrade grades, daily chest time, progress flags and weapon data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SaveInfo
{
    public PlanetSaveData[] planetData;
    public int currLevelOnMap;
    public int totalCrystals;
    public int totalHeals;
    public int totalRockets;
    public List<SateliteMiningInfo> satelateInfo;
    public int currShipFireGrade;
    public int currShipRocketsGrade;
    public string dailyChestOpenTime;
    public bool isComicsDone;
    public bool isNeedShowSelectWeapons;
    public int spaceStationTankFill;
    public WeaponsData playerWeaponsData;
}
