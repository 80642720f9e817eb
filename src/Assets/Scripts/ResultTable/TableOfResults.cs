/*
 * Keeps one persistent set of level statistics (a minutes-and-seconds play timer, kills, crystals
 * picked up and rockets used) along with the saved-friend sprite, the unlocked weapon and the
 * chest earned, and shows them in a results canvas once the space map scene is up. Gameplay code
 * feeds the counters through the chaining Add and Set methods and drives the timer with Start,
 * Pause and Resume. ShowTable either fills the table at once, if the map is already loaded, or
 * sets a flag that the sceneLoaded handler acts on after the map loads. FillTable spawns the
 * canvas prefab, waits until the canvas reports ready, then writes the values; on victory it also
 * unlocks the weapon and reports scores and achievements. Analytics are logged for wins and losses
 * alike. The single instance survives scene loads, and the struct's ClearResults reaches back
 * through it to reset the sprites, weapon and chest.
 */
using GooglePlayGames;
using Platformer;
using Platformer.UI;
using FenveFen;
using SpaceMap.Chests;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TableOfResults : MonoBehaviour
{
    private bool showTableOnMap;          // При переходе на карту показать результаты
    /// <summary>
    /// When true, each timer tick also writes the formatted time into timeInGameText; it is
    /// switched off if that write throws.
    /// </summary>
    private bool displayTime;
    /// <summary>
    /// Set by InitAchivmentSaveFriend; the next scene load sends the saved-friend achievement if
    /// Play Games is signed in, and the flag stays set until that happens.
    /// </summary>
    private bool initSaveFriendAchivmentNextScene;
    private Text timeInGameText;

    [SerializeField]
    private GameObject tableOfResultsCanvasPrefab;

    /// <summary>
    /// Per-level counters; IncreaseTimer keeps seconds within 0 to 59, while minutes have no upper
    /// bound.
    /// </summary>
    [System.Serializable]
    public struct ResultsOnLevel
    {
        public int currSec;
        public int currMin;
        public int killsAmount;
        public int crystallPickUp;
        public int usedRockets;

        /// <summary>
        /// Looks only at the timer, so a level with kills but zero elapsed time still counts as
        /// clear.
        /// </summary>
        public bool IsClear()
        {
            return (currSec == 0 && currMin == 0);
        }

        public void ClearResults()
        {
            currSec = 0;
            currMin = 0;
            killsAmount = 0;
            crystallPickUp = 0;
            usedRockets = 0;

            // Besides zeroing the counters, this resets the friend sprite, weapon and chest on the
            // singleton, so Instance must already be assigned when it runs.
            Instance.SetSavedFriend(null);
            Instance.SetUnlockWeapon(AttackType.None, null);
            Instance.SetChestType(ChestType.none);
        }

        /// <summary>
        /// Reads the underscore format written by GetForSave. For example, "12_3_40_7_2" gives 12
        /// s, 3 min, 40 kills, 7 crystals and 2 rockets. Null, empty or fewer than five parts
        /// clears everything instead, and extra parts are ignored.
        /// </summary>
        public void SetFromSaved(string savedString)
        {
            if(string.IsNullOrEmpty(savedString))
            {
                ClearResults();
                return;
            }

            var values = savedString.Split('_');
            if(values.Length < 5)
            {
                ClearResults();
                return;
            }

            // A part that fails to parse leaves that field at 0, as TryParse does, and the other
            // fields are still read.
            Int32.TryParse(values[0], out currSec);
            Int32.TryParse(values[1], out currMin);
            Int32.TryParse(values[2], out killsAmount);
            Int32.TryParse(values[3], out crystallPickUp);
            Int32.TryParse(values[4], out usedRockets);

        }

        public string GetForSave()
        {
            return (currSec + "_" + currMin + "_" + killsAmount + "_" + crystallPickUp + "_" + usedRockets);
        }

        /// <summary>
        /// Called once per timer tick; 3:59 becomes 4:00 because a seconds value of 60 rolls over
        /// into the minutes.
        /// </summary>
        public void IncreaseTimer()
        {
            currSec++;
            if (currSec > 59)
            {
                currSec = 0;
                currMin++;
            }
        }

        /// <summary>
        /// Zero-pads both parts, so 4 min 5 s gives "04:05"; minutes past 99 print all their
        /// digits.
        /// </summary>
        public string GetCurrTimeFormat()
        {
            return string.Format("{0:00}:{1:00}", currMin, currSec);
        }
    }

    private ResultsOnLevel statsOnLevel;

    // Статы для отображения на экране
    private Sprite weaponPickUpSprite;
    private Sprite savedFriendSprite;
    private ChestType chestTypeAfterLevel;
    private AttackType unlockWeapon = AttackType.None;
    SpaceMap.ProgresStates currentDonePlanet;
    private bool isVictory;

    public static TableOfResults Instance { get; private set; }

    public bool IsResultWidowOpen { get; set; }

    /// <summary>
    /// The first instance persists across scenes and becomes the singleton. It is assigned before
    /// ClearResults because that call goes through Instance.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(transform.gameObject);
            Instance = this;
            statsOnLevel.ClearResults();
        }
        else
        {
            // Only this component is removed from a duplicate; its GameObject stays.
            Destroy(this);
        }
    }

    void Start()
    {
        // Subscribed here and removed in OnDestroy so that a destroyed instance gets no more scene
        // callbacks.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    public bool IsShowTable()
    {
        return showTableOnMap;
    }

    /// <summary>
    /// Records the planet and outcome that FillTable and the reports read later. On the map the
    /// table fills now; in any other scene the request waits in showTableOnMap until the map scene
    /// loads.
    /// </summary>
    public TableOfResults ShowTable(SpaceMap.ProgresStates currentDonePlanet, bool isVictory = true)
    {// Показать таблицу результатов
        this.currentDonePlanet = currentDonePlanet;
        this.isVictory = isVictory;

        if (SceneLoader.Instance.GetCurrentScene() == Scenes.SpaceMapNew)
        {
            StartCoroutine(FillTable());
        }
        else
        {
            showTableOnMap = true;
        }
        return this;
    }

    public void SetPrefabTable(GameObject prefab)
    {
        tableOfResultsCanvasPrefab = prefab;
    }

    public void InitAchivmentSaveFriend()
    {
        // Captures whether a friend was saved at call time; clearing the sprite afterwards does
        // not cancel the pending achievement.
        initSaveFriendAchivmentNextScene = (savedFriendSprite != null);
    }

    /// <summary>
    /// On map load, a pending table is shown and its flag cleared; without one, the stats are
    /// discarded. The achievement check runs on every scene load, not only on the map.
    /// </summary>
    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        if (scene.name == Scenes.SpaceMapNew.ToString())
        { // Переключение на карту
            if (showTableOnMap)
            { // Нашли что сцена загрузилась, делаем запрос на отображения таблицу результатов
                IsResultWidowOpen = true;
                showTableOnMap = false;
                StartCoroutine(FillTable());
            }
            else
            {// Шёл с не с кампании
                statsOnLevel.ClearResults();
            }
        }

        if(initSaveFriendAchivmentNextScene && GooglePlayGamesManager.IsAuthed())
        {
            initSaveFriendAchivmentNextScene = false;

            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_SAVED_FRIEND", 1, (bool success) => { });

        }
    }

    private IEnumerator FillTable()
    {
        // The timer is paused first so the time shown matches the time that is reported.
        PauseTimer();

        // Создать таблицу и заполнить значениями
        var instanceTableCanvas = Instantiate(tableOfResultsCanvasPrefab);
        TableOfResultsCanvas resultTable = instanceTableCanvas.GetComponent<TableOfResultsCanvas>();

        // Waits for the canvas's SetReadyFillTable, which its first accepted tap calls, before
        // writing any rows.
        yield return new WaitUntil(resultTable.IsReadyFillTable);

        resultTable.SetTime(statsOnLevel.currMin, statsOnLevel.currSec);
        resultTable.SetValue("Kills", GetTotalKills());

        // Для побед и поражений есть разница
        if (isVictory)
        {
            // The crystal row is filled only when something was picked up.
            if(GetTotalCrystallPickUp() != 0)
            {
                resultTable.SetValue("Crystal", GetTotalCrystallPickUp());
            }

            UnlockWeapon(resultTable);

            if (savedFriendSprite != null)
            {
                resultTable.SetFriendIcon(savedFriendSprite);
            }

            // Leaderboard and achievement reports happen only on victory; a defeat shows time and
            // kills and then goes straight to analytics.
            ReportScoreGPG();
            ReportAchivmentsGPG();
        }

        ReportAnalytic();
    }

    public TableOfResults ClearTable()
    {
        statsOnLevel.ClearResults();
        return this;
    }

    private void ReportScoreGPG()
    {
        string scoreBoard;

        // Only the five planets have a leaderboard; any other state, such as the asteroid fights,
        // returns without reporting.
        switch (currentDonePlanet)
        {
            case SpaceMap.ProgresStates.JunglePlanet:
                scoreBoard = "LEADERBOARD_ID_JUNGLE_PLANET";
                break;
            case SpaceMap.ProgresStates.IcePlanet:
                scoreBoard = "LEADERBOARD_ID_ICE_PLANET";
                break;
            case SpaceMap.ProgresStates.LavaPlanet:
                scoreBoard = "LEADERBOARD_ID_LAVA_PLANET";
                break;
            case SpaceMap.ProgresStates.WaterPlanet:
                scoreBoard = "LEADERBOARD_ID_WATER_PLANET";
                break;
            case SpaceMap.ProgresStates.StonePlanet:
                scoreBoard = "LEADERBOARD_ID_STONE_WORLD";
                break;
            default:
                return;
        }

        Social.ReportScore(12345, scoreBoard, (bool success) =>
        {
            Debug.Log("Social.ReportScore - save planet leaderbord = " + success);
        });


    }

    public static void ReportAddCrystalsAchivments(int crystalCount)
    {
        GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_CRYSTALS", crystalCount, (bool success) => { });
    }

    private void ReportAchivmentsGPG()
    {
        // The two asteroid finishes count kills toward the space-flight achievement; every other
        // state counts kills and rockets toward the platformer ones.
        if (IsResultsSpaceGames())
        {
            ReportAchivmentsGPGSpaceFly();
        }
        else
        {
            ReportAchivmentsGPGPlatformer();
        }

        ReportAddCrystalsAchivments(GetTotalCrystallPickUp());

    }

    private bool IsResultsSpaceGames()
    {
        return (currentDonePlanet == SpaceMap.ProgresStates.Asteroid_1_finish || 
                currentDonePlanet == SpaceMap.ProgresStates.Asteroid_2_finish);
    }

    private void ReportAchivmentsGPGSpaceFly()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_SPACE_KILLS", GetTotalKills(), (bool success) => { });
    }

    private void ReportAchivmentsGPGPlatformer()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLATFORMER_KILLS", GetTotalKills(), (bool success) => { });

        GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_USED_ROCKETS", GetTotalUsedRockets(), (bool success) => { });
    }

    private void ReportAnalytic()
    {
        // FenveFen.AnalyticsEvents
        // FlyBattleInAMeteoricField 
        // FlyBattleNearTheSatellite
        try
        {
            string planetName;
            if (currentDonePlanet == SpaceMap.ProgresStates.Asteroid_1_finish)
                planetName = "FlyBattleInAMeteoricField";
            else if (currentDonePlanet == SpaceMap.ProgresStates.Asteroid_2_finish)
                planetName = "FlyBattleNearTheSatellite";
            else
                planetName = currentDonePlanet.ToString();

            // For example, JunglePlanet won with 40 kills in 3 min 12 s and 7 crystals logs
            // "PlanetName:JunglePlanet;IsVictory:True;Kils:40;PlayTime:3min12sec;CrystalPickUp:7".
            AnalyticsManager.LogEvent(AnalyticsEvents.LevelComplete,
                string.Format("PlanetName:{0};IsVictory:{1};Kils:{2};PlayTime:{3}min{4}sec;CrystalPickUp:{5}",
                              planetName, isVictory, GetTotalKills(), statsOnLevel.currMin, statsOnLevel.currSec, GetTotalCrystallPickUp()));
        }
        catch(Exception e)
        {
            // Any exception from building or sending the event is logged and goes no further, so
            // the table coroutine ends normally.
            Debug.LogError("Catch return: Level Complit Analytics\n" + e);
        }
    }

    private void UnlockWeapon(TableOfResultsCanvas resultTable)
    {
        // Only these five weapon types are rewarded; None or any other value leaves the table and
        // the save untouched. A rewarded weapon is unlocked, equipped and flagged for the
        // selection screen even when there is no icon sprite.
        if (unlockWeapon == AttackType.Accelerator
            || unlockWeapon == AttackType.LaserGun 
            || unlockWeapon == AttackType.Shotgun
            || unlockWeapon == AttackType.Howitzer
            || unlockWeapon == AttackType.Flamethrower)
        {
            if (weaponPickUpSprite != null)
            {
                resultTable.SetWeaponIcon(weaponPickUpSprite);
            }

            SaveManager.UnlockWeapon(unlockWeapon);
            SaveManager.EquipWeapon(unlockWeapon);
            SaveManager.NeedShowSelectWeapons = true;

            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_WEAPON_COLLECTOR", 1, (bool success) => { });
        }
    }

    /// <summary>
    /// Timer ticks write into this Text until one of those writes fails.
    /// </summary>
    public TableOfResults SetDisplayTime(Text timeText)
    {
        displayTime = true;
        timeInGameText = timeText;
        return this;
    }

    public TableOfResults ResumeTimer()
    {
        // The IsInvoking guard stops a second call from scheduling another repeat, which would
        // advance the timer twice per second. The first tick lands one second after the call.
        if (!IsInvoking("ShowTime"))
            InvokeRepeating("ShowTime", 1f, 1f);
        return this;
    }

    /// <summary>
    /// Zeroes only the time; kills, crystals and rockets carry on.
    /// </summary>
    public TableOfResults StartTimer()
    {
        statsOnLevel.currSec = 0;
        statsOnLevel.currMin = 0;
        ResumeTimer();
        return this;
    }

    public TableOfResults PauseTimer()
    {
        CancelInvoke("ShowTime");
        return this;
    }

    /// <summary>
    /// Works as a pair with ResumeTimer(planetName): this stores the whole stats struct under a
    /// planet name, and that call replaces every counter with the stored values before it resumes
    /// ticking.
    /// </summary>
    public TableOfResults SaveCurrTime(string planetName)
    {
        SaveManager.SetLevelResults(planetName, statsOnLevel);
        return this;
    }

    public TableOfResults ResumeTimer(string planetName)
    {
        statsOnLevel = SaveManager.GetLevelResults(planetName);
        ResumeTimer();
        return this;
    }

    private void ShowTime()
    {
        statsOnLevel.IncreaseTimer();
        if (displayTime)
        {
            // If the Text has been destroyed, for example with its scene, the assignment throws;
            // display is then turned off while the count keeps running.
            try
            {
                timeInGameText.text = statsOnLevel.GetCurrTimeFormat();
            }
            catch
            {
                displayTime = false;
            }
        }
    }

    public TableOfResults SetChestType(ChestType chestType)
    {
        chestTypeAfterLevel = chestType;
        return this;
    }

    public ChestType GetChestType()
    {
        return chestTypeAfterLevel;
    }
    public bool IsVictoryLast()
    {
        return isVictory;
    }

    public int GetTotalKills()
    {
        return statsOnLevel.killsAmount;
    }

    public int GetTotalCrystallPickUp()
    {
        return statsOnLevel.crystallPickUp;
    }

    public Sprite GetSavedFriend()
    {
        return savedFriendSprite;
    }

    public AttackType GetUnlockWeapon()
    {
        return unlockWeapon;
    }

    public int GetTotalUsedRockets()
    {
        return statsOnLevel.usedRockets;
    }

    /// <summary>
    /// Возвращает прошедшее время этого уровня в секундах, без учета прошлого сохранения
    /// </summary>
    public int GetTotalTimeInSeconds()
    {
        // For example, 3 min 12 s gives 192.
        return statsOnLevel.currSec + statsOnLevel.currMin * 60;
    }

    public TableOfResults AddKills(int amount)
    {
        statsOnLevel.killsAmount += amount;
        return this;
    }

    public TableOfResults AddCrystallPickUp(int amount)
    {
        statsOnLevel.crystallPickUp += amount;
        return this;
    }

    public TableOfResults SetSavedFriend(Sprite friendHead)
    {
        savedFriendSprite = friendHead;
        return this;
    }

    public TableOfResults SetUnlockWeapon(AttackType unlockWeapon, Sprite weaponSprite)
    {
        this.unlockWeapon = unlockWeapon;
        weaponPickUpSprite = weaponSprite;
        return this;
    }

    public TableOfResults AddUsedRocket(int amount)
    {
        statsOnLevel.usedRockets += amount;
        return this;
    }
}
