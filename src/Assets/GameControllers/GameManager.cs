/*
 * Central controller for the space map scene, reachable through the static Instance set in Awake
 * and cleared in OnDestroy. Awake loads State from the saved level. Start waits one end of frame,
 * then places the station, camera and map objects from State and the saved attack object, and
 * starts audio. OpenNewPlanet spends the crystals required by the current State, advances and
 * saves State, then reopens map objects and moves the camera. IsCanMoveNextPlanet combines State
 * with FactoryManager.totalCrystals, and CheckCanMoveNextPlanet passes that result to the station
 * arrow animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SpaceMap
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager Instance;

        public ProgresStates State;

        public MapManager               MapManager;
        public CameraManager            MainCamera;
        public GUIManager               GUIManager;
        public FactoryManager           FactoryManager;

        public bool                     IsOnPlanet;

        public int[]                    crystalsToNext;

        void Awake()
        {
            GameManager.Instance = this;
            // The saved level is cast straight to the enum, and the other managers use its integer
            // value as a level number.
            State = (ProgresStates)SaveManager.GetCurrentLevel();
        }

        IEnumerator Start()
        {
            SaveManager.SetComicsDone();
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02F;

            DontDestroyThis.destroyOnNextScene = false;

            yield return new WaitForEndOfFrame();//Wait before all gui settings is completed

            int currLevel = (int)State;
            
            // In the finish states the station first takes the previous level's saved position and
            // then moves on toward currLevel.
            if (State == ProgresStates.Asteroid_1_finish || State == ProgresStates.Asteroid_2_finish)
            {
                // We set Station position as before
                MapManager.Station.SetSavedPosition(currLevel - 1);
                // and moving to next planet
                MapManager.Station.MoveToNextPlanet(currLevel, false);               
            }
            else 
                MapManager.Station.SetSavedPosition(currLevel);            

            MainCamera.SetCurrLevel(currLevel);

            int cameraPositionId;

            // The saved attack object string picks the camera level. For example, "PLANET3" gives
            // 5, so MoveToLevel reads LevelPositionsX[4]; any unlisted string falls back to
            // currLevel.
            switch (SaveManager.GetCurrentAttackObject())
            {
                case "SATELITE1":
                case "SATELITE2":
                case "PLANET1": cameraPositionId = 1; break;
                case "SATELITE3":
                case "PLANET2": cameraPositionId = 2; break;
                case "SATELITE4":
                case "PLANET3": cameraPositionId = 5; break;
                case "SATELITE5":
                case "SATELITE6":
                case "PLANET4": cameraPositionId = 6; break;
                case "SATELITE7":
                case "PLANET5": cameraPositionId = 9; break;

                default: cameraPositionId = currLevel; break;
            }

            MainCamera.MoveToLevel(cameraPositionId, false);
            MapManager.SetMapObjects();


            AudioController.Release(true);
            MainMenuController.PlayMainSound();
        }

        void OnDestroy()
        {
            GameManager.Instance = null;
        }

        public void StopCamerasZoomAndMoving()
        {
            MainCamera.StopTweenning();
        }

        public void ResetCamerasZoomAndPosition()
        {
            IsOnPlanet = false;
        }

        public void OpenNewPlanet()
        {
            IsOnPlanet = false;
            StopCamerasZoomAndMoving();

            int nextState = (int)State;

            nextState++;
            // Advancing past StonePlanet wraps back to JunglePlanet.
            if (nextState > (int)ProgresStates.StonePlanet) nextState = (int)ProgresStates.JunglePlanet;

            SaveManager.SetCurrentLevel(nextState);

            // The cost is computed before State changes, so it is the price of leaving the current
            // state; the negative amount spends it.
            FactoryManager.AddCrystalAmount(-CurrentCrystalsToNext());
            State = (ProgresStates)nextState;
            MapManager.SetMapObjects();
            MainCamera.SetLevelScaleAndPosition((int)State, true);
        }

        public int CurrentCrystalsToNext()
        {
            switch(State)
            {
                case ProgresStates.JunglePlanet: return crystalsToNext[0];
                case ProgresStates.IcePlanet: 
                case ProgresStates.Asteroid_1_start:
                // IcePlanet and both asteroid-1 states each cost half of crystalsToNext[1], using
                // integer division, so 15 gives 7.
                case ProgresStates.Asteroid_1_finish: return crystalsToNext[1] / 2;
                case ProgresStates.LavaPlanet: return crystalsToNext[2];
                case ProgresStates.WaterPlanet: 
                case ProgresStates.Asteroid_2_start:
                case ProgresStates.Asteroid_2_finish: return crystalsToNext[3] / 2;
                default: return 0;
            }
        }

        public bool IsCanMoveNextPlanet()
        {
            // Asteroid start states and StonePlanet never allow moving on, whatever the crystal
            // count.
            if (State == ProgresStates.Asteroid_1_start || State == ProgresStates.Asteroid_2_start || State == ProgresStates.StonePlanet)
                return false;

            return FactoryManager.totalCrystals >= CurrentCrystalsToNext();
        }

        public void CheckCanMoveNextPlanet()
        {
            MapManager.Station.EnableArrowAnimation(IsCanMoveNextPlanet());
        }

    }

}
