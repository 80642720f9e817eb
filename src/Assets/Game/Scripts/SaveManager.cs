/*
 * Keeps all persistent game progress in one static SaveInfo object and moves it between a binary
 * file on the device and a Google Play Games saved-game slot. Init loads the local file or builds
 * defaults, then subscribes to sign-in so the cloud copy is read once authentication succeeds.
 * SaveData writes the file and, when signed in, commits the same bytes to the cloud. Every getter
 * and setter works on the shared saveData field in memory, and most setters reach storage only at
 * the next SaveData call. Crystal, heal and rocket counts are stored shifted by ValueOffset, and
 * planet and satellite records are looked up by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Platformer;
using static TableOfResults;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SaveManager
{
    /// <summary>
    /// Name of the cloud saved-game slot, used for both reading and writing.
    /// </summary>
    private const string SAVES_DATA_NAME = "gameDataPrivate";
    /// <summary>
    /// Dates are written and parsed with this exact pattern in the invariant culture. Stored dates
    /// therefore keep only whole seconds and read back the same on any device locale.
    /// </summary>
    private const string KeyTimeFormat = "dd/MM/yyyy HH:mm:ss";
    /// <summary>
    /// Local save file under Unity's per-app persistent folder; each save overwrites it whole.
    /// </summary>
    private static readonly string DATA_PATH = Application.persistentDataPath + "/werwerwgdfgdthrjytyufghe";
    /// <summary>
    /// Crystals, heals and rockets are stored as the real amount minus this offset and read back by
    /// adding it. For example, 10 crystals are stored as 7, and a fresh save's stored -3 reads as
    /// 0.
    /// </summary>
    public const int ValueOffset = 3;
    
    /// <summary>
    /// Held in memory only; it is not part of SaveInfo, so it is never written to disk or the
    /// cloud.
    /// </summary>
    private static string currentAttackObject = string.Empty;
    
    /// <summary>
    /// The single in-memory save shared by every accessor. LoadLocal, CreateDefaultSaveInfo or
    /// newer cloud data replace it outright.
    /// </summary>
    public static SaveInfo saveData;

    /// <summary>
    /// Cloud played time captured on the first successful cloud open, already including the real
    /// time since startup at that moment; zero until then.
    /// </summary>
    private static TimeSpan timeInGameSaved;
    
    /// <summary>
    /// Loading must come first so saveData exists before any accessor or sign-in callback uses it.
    /// The cloud copy is only read after the sign-in event reports success.
    /// </summary>
    public static void Init()
    {
        LoadLocal();
        GooglePlayGamesManager.OnAuthenticateGPG += CheckForGPGSSavedGamesPresent;
    }

    /// <summary>
    /// Writes the local file synchronously, then, when signed in, opens the cloud slot and commits
    /// from the callback. The cloud write therefore finishes later, and only its status is logged.
    /// </summary>
    public static void SaveData()
    {
        SaveLocal();
        if (GooglePlayGamesManager.IsAuthed())
        {
            OpenSavedFile(OnSavedGameEvent);
        }
    }

    /// <summary>
    /// Builds a fresh save with five empty planet records, map level 1, zero heals and rockets and
    /// the default weapon set. When a save already exists, its stored crystal total is carried
    /// over, so a reset never takes crystals away. With no prior save the total starts at
    /// -ValueOffset, which reads as zero.
    /// </summary>
    public static void CreateDefaultSaveInfo()
    {
        bool resetSaveInfo = saveData != null;
        int totalCrystals = -ValueOffset;
        if (resetSaveInfo)
        {
            totalCrystals = saveData.totalCrystals;
        }

        saveData = new SaveInfo {
            planetData = new PlanetSaveData[5],
            currLevelOnMap = 1,
            totalHeals = -ValueOffset,
            totalRockets = -ValueOffset,
            satelateInfo = new List<SateliteMiningInfo>(),
        };
        
        if (resetSaveInfo)
        {
            saveData.totalCrystals = totalCrystals;
        }

        // Fills every planet slot so GetPlanetData can index 0 to 4 without hitting a null record.
        for (int i = 0; i < 5; i++)
        {
            saveData.planetData[i] = new PlanetSaveData();
        }
        CreateDefaultWeaponsStat();
    }

    public static bool IsUsePlayerPrefs()
    {
        return false;
    }

    public static void SetTotalCrystals(int amount)
    {
        // Negative amounts clamp to 0 before the offset is applied, so SetTotalCrystals(-5) stores
        // -3. Unlike the other setters, this one saves right away.
        saveData.totalCrystals = Mathf.Max(0, amount) - ValueOffset;
        SaveData();
    }

    public static int GetTotalCrystals()
    {
        // Clamped at zero, so a stored value below -ValueOffset never reads as negative.
        return Math.Max(saveData.totalCrystals + ValueOffset, 0);
    }

    public static string GetCurrSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }
    
    public static void SetCurrShipFireGrade(int grade)
    {
        // Grades below 0 are stored as 0; there is no upper bound here.
        saveData.currShipFireGrade = Mathf.Max(0, grade);
    }

    public static int GetCurrShipFireGrade()
    {
        return saveData.currShipFireGrade;
    }
    
    public static void SetCurrShipRocketsGrade(int grade)
    {
        saveData.currShipRocketsGrade = Mathf.Max(0, grade);
    }

    public static int GetCurrShipRocketsGrade()
    {
        return saveData.currShipRocketsGrade;
    }

    public static void SetTotalHeals(int amount)
    {
        // Same offset scheme as crystals, but nothing is written until the next SaveData.
        saveData.totalHeals = Mathf.Max(0, amount) - ValueOffset;
    }

    public static int GetTotalHeals()
    {
        return Math.Max(saveData.totalHeals + ValueOffset, 0);
    }
    
    public static void SetTotalBombshels(int amount)
    {
        // Bombshells share the totalRockets field.
        saveData.totalRockets = Mathf.Max(0, amount) - ValueOffset;
    }

    public static int GetTotalBombshels()
    {
        return Math.Max(saveData.totalRockets + ValueOffset, 0);
    }

    /// <summary>
    /// Unknown planet names fall through to the first planet slot inside GetPlanetData.
    /// </summary>
    public static void SetLevelResults(string planetName, ResultsOnLevel resultOnLevel)
    {
        PlanetSaveData planetData = GetPlanetData(planetName);
        planetData.stats = resultOnLevel;
    }

    public static ResultsOnLevel GetLevelResults(string planetName)
    {
        PlanetSaveData planetData = GetPlanetData(planetName);
        return planetData.stats;
    }
    public static void SetDonePlanet()
    {
        // The planet name comes from the active scene name, so this only resolves a real planet
        // while a planet scene is loaded.
        SetDonePlanet(GetPlanetName(GetCurrSceneName()));
    }

    public static void SetDonePlanet(string planetName)
    {
        PlanetSaveData planetData = GetPlanetData(planetName);
        planetData.isDone = true;
    }

    public static bool IsPlanetDone(FenveFen.Scenes loadScene)
    {
        PlanetSaveData planetData = GetPlanetData(GetPlanetName(loadScene.ToString()));
        return planetData.isDone;
    }

    /// <summary>
    /// Takes the text before the first underscore. For example, "LavaPlanet_Start" gives
    /// "LavaPlanet", while a name with no underscore, such as "Menu", gives an empty string.
    /// </summary>
    public static string GetPlanetName(string sceneName)
    {
        string[] sceneNameSplit = sceneName.Split('_');
        if(sceneNameSplit.Length > 1)
        {
            return sceneNameSplit[0];
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Unlisted names, IcePlanet included, map to the ice planet's start scene.
    /// </summary>
    public static FenveFen.Scenes GetFirstSceneOnPlanet(string planetName)
    {
        switch (planetName)
        {
            case "JunglePlanet": return FenveFen.Scenes.JunglePlanet_Forest;
            case "LavaPlanet": return FenveFen.Scenes.LavaPlanet_Start;
            case "WaterPlanet": return FenveFen.Scenes.WaterPlanet_Start;
            case "StonePlanet": return FenveFen.Scenes.StonePlanet_Outdoors;
            default: return FenveFen.Scenes.IcePlanet_Start;
        }
    }

    /// <summary>
    /// True when this planet has a saved scene and either that scene differs from the one being
    /// loaded or a checkpoint past 0 was reached. Example: saved "LavaPlanet_Cave" while loading
    /// LavaPlanet_Start gives true. Saved LavaPlanet_Start with point 0 gives false, and no saved
    /// scene gives false.
    /// </summary>
    public static bool IsAContinuation(FenveFen.Scenes loadScene)
    {
        string lastPlanetScene;
        int idPointOnPlanet;
        GetSavedPointOnPlanet(GetPlanetName(loadScene.ToString()), out lastPlanetScene, out idPointOnPlanet);
        
        return !string.IsNullOrEmpty(lastPlanetScene) && (loadScene.ToString() != lastPlanetScene || idPointOnPlanet > 0);
    }

    public static void GetSavedPointOnPlanet(string planetName, out string lastPlanetScene, out int idPointOnPlanet)
    {
        PlanetSaveData planetData = GetPlanetData(planetName);
        lastPlanetScene = planetData.lastSceneName;
        idPointOnPlanet = planetData.lastSavedPoint;
    }

    public static void SetSavedPointOnPlanet(string currentScene, int idPointOnPlanet)
    {
        SetSavedPointOnPlanet(currentScene, GetPlanetName(currentScene), idPointOnPlanet);
    }
    
    public static void SetSavedPointOnPlanet(int idPointOnPlanet)
    {
        SetSavedPointOnPlanet(GetCurrSceneName(), idPointOnPlanet);
    }

    /// <summary>
    /// The planet's first scene at checkpoint 0 is the state that ClearSavedPointOnPlanetByPlanet
    /// treats as not started.
    /// </summary>
    public static void SetSavedPointOnPlanet(string currentScene, string planetName, int idPointOnPlanet)
    {
        PlanetSaveData planetData = GetPlanetData(planetName);
        planetData.lastSceneName = currentScene;
        planetData.lastSavedPoint = idPointOnPlanet;
    }

    public static bool NeedShowSelectWeapons
    {
        get { return saveData.isNeedShowSelectWeapons; } 
        set 
        {
            saveData.isNeedShowSelectWeapons = value;
        }
    }

    /// <summary>
    /// Resets the planet to its first scene at checkpoint 0 and wipes its level results, so
    /// IsAContinuation then returns false for that first scene.
    /// </summary>
    public static void ClearSavedPointOnPlanetByPlanet(string planetName)
    {
        SetSavedPointOnPlanet(GetFirstSceneOnPlanet(planetName).ToString(), planetName, 0);
        SetLevelResults(planetName, default(ResultsOnLevel));
    }

    public static void ClearSavedPointOnPlanet(string sceneName)
    {
        string planetName = GetPlanetName(sceneName);
        ClearSavedPointOnPlanetByPlanet(planetName);
        
    }
    
    public static void ClearSavedPointOnPlanet()
    {
        ClearSavedPointOnPlanet(GetCurrSceneName());
    }

    public static void DeleteSavedPointOnPlanet(string sceneName)
    {

    }

    public static AttackType GetCurrWeaponID()
    {
        return saveData.playerWeaponsData.currEquipWeapon;
    }

    public static bool IsUnlockWeapon(AttackType weapon)
    {
        return GetWeaponStats(weapon).canEquip;
    }

    /// <summary>
    /// Has no lasting effect for a weapon missing from the saved list, because GetWeaponStats then
    /// hands back a new object that is not stored.
    /// </summary>
    public static void UnlockWeapon(AttackType weaponName)
    {
        GetWeaponStats(weaponName).canEquip = true;
    }
    
    /// <summary>
    /// Does nothing when the weapon is already equipped or still locked. After a change it asks the
    /// live player, if any, to swap its weapon object; the choice is persisted at the next save.
    /// </summary>
    public static void EquipWeapon(AttackType weaponName)
    {
        if (weaponName == GetCurrWeaponID())
        {
            return;
        }
        
        if (IsUnlockWeapon(weaponName))
        {
            saveData.playerWeaponsData.currEquipWeapon = weaponName;
            
            if (PlayerController.CurrentPlayer)
            {
                PlayerController.CurrentPlayer.attackSystem.EquipWeaponObject();
            }
        }
    }

    /// <summary>
    /// Linear search of the saved weapon list. A name that is not found yields a new default
    /// WeaponStats that is not added to the list.
    /// </summary>
    public static WeaponStats GetWeaponStats(AttackType weaponName)
    {
        foreach (WeaponStats weapon in saveData.playerWeaponsData.playerWeapons)
        {
            if (weapon.name == weaponName)
            {
                return weapon;
            }
        }

        return new WeaponStats();
    }

    /// <summary>
    /// Replaces all weapon data, unlocks included, with the default set. fileVersion 19 matches the
    /// check in LoadLocal, so older files get this set on load. Only the machine gun starts
    /// unlocked and equipped.
    /// </summary>
    public static void CreateDefaultWeaponsStat()
    {
        saveData.playerWeaponsData = new WeaponsData
        {
            fileVersion = 19,
            currEquipWeapon = AttackType.MachineGun,
            playerWeapons = new WeaponStats[]
            {
                new WeaponStats()
                {
                    name = AttackType.MachineGun,
                    damage = 30,
                    canEquip = true,
                    ammUsage = 0.05f
                },

                new WeaponStats()
                {
                    name = AttackType.Shotgun,
                    damage = 50,
                    canEquip = false,
                    ammUsage = 0.12f
                },

                new WeaponStats()
                {
                    name = AttackType.Howitzer,
                    damage = 70,
                    canEquip = false,
                    ammUsage = 0.12f
                },

                new WeaponStats()
                {
                    name = AttackType.Flamethrower,
                    damage = 30, 
                    canEquip = false,
                    ammUsage = 0.06f
                },

                new WeaponStats()
                {
                    name = AttackType.LaserGun,
                    damage = 23, 
                    canEquip = false,
                    ammUsage = 0.04f
                },

                new WeaponStats()
                {
                    name = AttackType.Accelerator,
                    damage = 39,
                    canEquip = false,
                    ammUsage = -0.045f
                }
            }
        };
    }
    
    public static void SetComicsDone()
    {
        saveData.isComicsDone = true;
    }

    public static bool IsComicsDone()
    {
        return saveData.isComicsDone;
    }

    public static void SetCurrentLevel(int currLevel)
    {
        saveData.currLevelOnMap = currLevel;
    }

    public static int GetCurrentLevel()
    {
        return saveData.currLevelOnMap;
    }
    
    #region Planet Miner
    
    /// <summary>
    /// The satellite record is created if missing, so setting a date also registers the satellite.
    /// </summary>
    public static void SetLastMiningDate(string sateliteName, DateTime date)
    {
        string timeToSave = date.ToString(KeyTimeFormat, CultureInfo.InvariantCulture);
        SateliteMiningInfo satelateInfo = GetSateliteInfoByName(sateliteName);
        satelateInfo.lastMinigDate = timeToSave;
    }

    /// <summary>
    /// An empty stored value returns default(DateTime), which Miner treats as never mined. A stored
    /// string that does not match KeyTimeFormat makes ParseExact throw.
    /// </summary>
    public static DateTime GetLastMiningDate(string sateliteName)
    {
        SateliteMiningInfo satelateInfo = GetSateliteInfoByName(sateliteName);
        string timeSave = satelateInfo.lastMinigDate;
        if (string.IsNullOrEmpty(timeSave))
        {
            return new DateTime();
        }
        return DateTime.ParseExact(timeSave, KeyTimeFormat, CultureInfo.InvariantCulture);
    }

    public static void SetDailyChestOpenTime(DateTime date)
    {
        string timeToSave = date.ToString(KeyTimeFormat, CultureInfo.InvariantCulture);
        saveData.dailyChestOpenTime = timeToSave;
    }

    /// <summary>
    /// An empty value returns DateTime.MinValue, so callers can read it as never opened.
    /// </summary>
    public static DateTime GetDailyChestOpenTime()
    {
        string timeSave = saveData.dailyChestOpenTime;
        if (string.IsNullOrEmpty(timeSave))
        {
            return DateTime.MinValue;
        }
        return DateTime.ParseExact(timeSave, KeyTimeFormat, CultureInfo.InvariantCulture);
    }

    public static void SetTankFill(int value)
    {
        saveData.spaceStationTankFill = value;
    }

    public static int GetTankFill()
    {
        return saveData.spaceStationTankFill;
    }
    
    public static void SetCurrentAttackObject(string currentAttackObject)
    {
        SaveManager.currentAttackObject = currentAttackObject;
    }

    public static string GetCurrentAttackObject()
    {
        return currentAttackObject;
    }
    
    /// <summary>
    /// Clearing the mining date makes the next Miner timer update treat the satellite as freshly
    /// captured and restart its count from that moment.
    /// </summary>
    public static void SetConqueredState(string sateliteName, bool state)
    {
        SateliteMiningInfo satelateInfo = GetSateliteInfoByName(sateliteName);
        satelateInfo.lastMinigDate = string.Empty;
        satelateInfo.isConquered = state;
    }
    
    public static bool IsConqueredState(string sateliteName)
    {
        SateliteMiningInfo satelateInfo = GetSateliteInfoByName(sateliteName);
        return satelateInfo.isConquered;
    }

    public static void SetSpaceshipPosition(Vector3 position)
    {
    }

    public static Vector3 GetSpaceshipPosition()
    {
        return Vector3.zero;
    }
    
    /// <summary>
    /// Linear search by name; an unknown name adds a new empty record to the save, so even reads
    /// grow satelateInfo. Duplicates are never added because the first match is returned.
    /// </summary>
    private static SateliteMiningInfo GetSateliteInfoByName(string nameSat)
    {
        for (int i = 0; i < saveData.satelateInfo.Count; i++)
        {
            if (saveData.satelateInfo[i].name == nameSat)
            {
                return saveData.satelateInfo[i];
            }
        }

        SateliteMiningInfo satelateInfo = new SateliteMiningInfo {name = nameSat};
        saveData.satelateInfo.Add(satelateInfo);
        return satelateInfo;
    }
    #endregion
    
    #region Load/Save

    /// <summary>
    /// Maps the five planet names to fixed slots 0 to 4. Any other name, including the empty string
    /// from GetPlanetName, gets slot 0.
    /// </summary>
    private static PlanetSaveData GetPlanetData(string name)
    {
        try
        {
            switch (name)
            {
                case "JunglePlanet": return saveData.planetData[0];
                case "IcePlanet": return saveData.planetData[1];
                case "LavaPlanet": return saveData.planetData[2];
                case "WaterPlanet": return saveData.planetData[3];
                case "StonePlanet": return saveData.planetData[4];
            
                default: return saveData.planetData[0];
            }
        }
        catch
        {
            // Reached when saveData or its planet array is missing or too short. It reloads from
            // disk, rebuilds defaults if the array is still unusable, then retries. After a
            // rebuild the array holds five records, so the retry resolves.
            LoadLocal();
            if (saveData.planetData == null || saveData.planetData.Length < 5)
            {
                CreateDefaultSaveInfo();
            }
            return GetPlanetData(name);
        }
    }

    /// <summary>
    /// Called from Init and from the recovery path in GetPlanetData.
    /// </summary>
    private static void LoadLocal()
    {
        if (File.Exists(DATA_PATH))
        {
            try
            {
                saveData = BinaryDeserializeFromPath<SaveInfo>(DATA_PATH);
                // Files written with an older weapon layout get the default weapon set; they lose
                // their unlocks but keep other progress.
                if (saveData.playerWeaponsData.fileVersion < 19)
                {
                    SaveManager.CreateDefaultWeaponsStat();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Return catch: Error Load Data\n" + e);
                // A file that cannot be read is replaced by a default save. When saveData already
                // held data in memory, its crystal total is kept.
                CreateDefaultSaveInfo();
                SaveLocal();
            }
        }
        else
        {
            CreateDefaultSaveInfo();
            SaveLocal();

            // Runs only when no save file existed, so it sets the quality level on first launch.
            QualitySettings.SetQualityLevel(1, true);
        }
    }

    /// <summary>
    /// On failure it rebuilds the weapon data and tries once more with retry set to false, which
    /// stops any further attempts.
    /// </summary>
    private static void SaveLocal(bool retry = true)
    {
        try
        {
            BinarySerializeToPath(saveData, DATA_PATH);
        }
        catch (Exception e)
        {
            Debug.LogError("Return catch: Error Save Data\n" + e);
            if (retry)
            {
                CreateDefaultWeaponsStat();
                SaveLocal(false);
            }
        }
    }

    /// <summary>
    /// Subscribed in Init; fires on sign-in and reads the cloud copy only when sign-in succeeded.
    /// </summary>
    private static void CheckForGPGSSavedGamesPresent(bool isAuthenticate)
    {
        if (isAuthenticate)
        {
            OpenSavedFile(OnLoadedGameEvent);
        }
    }

    /// <summary>
    /// Saving and loading open the same slot. Conflicting cloud versions are resolved in favor of
    /// the one with the longest play time.
    /// </summary>
    private static void OpenSavedFile(Action<SavedGameRequestStatus, ISavedGameMetadata> onOpenFile)
    {
        ISavedGameClient savedGame = PlayGamesPlatform.Instance.SavedGame;
        savedGame.OpenWithAutomaticConflictResolution(SAVES_DATA_NAME, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, onOpenFile);
    }

    private static void OnSavedGameEvent(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            byte[] dataToSave = ToByteArray(saveData);
            ISavedGameClient savedGame = PlayGamesPlatform.Instance.SavedGame;
            
            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
            // The played time sent is the captured cloud total plus the seconds since startup.
            // Before any cloud load timeInGameSaved is zero, so only this session's time is
            // reported.
            builder = builder.WithUpdatedPlayedTime(timeInGameSaved + TimeSpan.FromSeconds(Time.realtimeSinceStartup));
            SavedGameMetadataUpdate updatedMetadata = builder.Build();
            savedGame.CommitUpdate(game, updatedMetadata, dataToSave, OnSavedGameDataCommit);
        }
    }
    
    private static void OnLoadedGameEvent(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, OnLoadGameDataReadByte);
            // Only the first successful open sets the base time, so later reopens do not add the
            // cloud total again.
            if(timeInGameSaved == default(TimeSpan))
            {
                timeInGameSaved = game.TotalTimePlayed + TimeSpan.FromSeconds(Time.realtimeSinceStartup);
            }
        }
    }

    /// <summary>
    /// Cloud data replaces the in-memory save when it has reached the same or a higher map level.
    /// For example, local level 3 with cloud level 5 takes the cloud copy, while local 5 with cloud
    /// 3 keeps the local one. Nothing is written to the local file here; the new data lands there
    /// at the next SaveData.
    /// </summary>
    private static void OnLoadGameDataReadByte(SavedGameRequestStatus status, byte[] cloudDataByte)
    {
        if (status == SavedGameRequestStatus.Success && cloudDataByte != null && cloudDataByte.Length > 0)
        {
            SaveInfo dataOnGPGS = FromByteArray(cloudDataByte);
            if (saveData == null || saveData.currLevelOnMap <= dataOnGPGS.currLevelOnMap)
            {
                saveData = dataOnGPGS;
            }
        }
    }
    
    private static void OnSavedGameDataCommit(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.LogWarning("COMMIT SAVES STATUS:  " + status.ToString());
    }

    #endregion

    /// <summary>
    /// FileMode.Create truncates an existing file, so each call writes the whole object anew.
    /// </summary>
    private static void BinarySerializeToPath<T>(T objectToSerialize, string absolutePath)
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream file = File.Open(absolutePath, FileMode.Create))
            bf.Serialize(file, objectToSerialize);
    }

    /// <summary>
    /// When the file at DATA_PATH is missing, it logs a warning and returns a new T instead of
    /// throwing.
    /// </summary>
    private static T BinaryDeserializeFromPath<T>(string absolutePath) where T : new()
    {
        if (File.Exists(DATA_PATH))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(absolutePath, FileMode.Open))
                return (T) bf.Deserialize(file);
        }
        else
        {
            Debug.LogWarning("File at path : \"" + absolutePath + "\" does not exist.");
            return new T();
        }
    }

        
    /// <summary>
    /// Null input returns null. Bytes that are not a serialized SaveInfo make Deserialize or the
    /// cast throw.
    /// </summary>
    public static SaveInfo FromByteArray(byte[] data)
    {
        if (data == null)
        {
            return null;
        }
        BinaryFormatter bf = new BinaryFormatter();
        using (MemoryStream ms = new MemoryStream(data))
        {
            return (SaveInfo)bf.Deserialize(ms);
        }
    }

    /// <summary>
    /// Null returns null; otherwise the whole object graph becomes one byte array for the cloud
    /// commit.
    /// </summary>
    private static byte[] ToByteArray<T>(T objectToSerialize)
    {
        if (objectToSerialize == null)

        {
            return null;
        }

        BinaryFormatter bf = new BinaryFormatter();
        using (MemoryStream ms = new MemoryStream())
        {
            bf.Serialize(ms, objectToSerialize);
            return ms.ToArray();
        }
    }
}
