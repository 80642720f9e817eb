/*
 * Drives the map visuals from GameManager.Instance.State. GetCountOpenSystems maps the state to
 * the number of planet systems already passed. SetMapObjects opens those systems plus the current
 * one, and opens each asteroid belt once State reaches its start state in enum order.
 * FillCurrentProgress fills the progress lines of passed systems fully and the current one partly,
 * using GetCurrentProgressFill. PlanetSystem groups a system's planets, light area, orbit and
 * progress line, and opens them only once.
 */
using UnityEngine;

namespace SpaceMap
{
    public class MapManager : MonoBehaviour
    {
        [System.Serializable]
        public class PlanetSystem
        {
            [Tooltip("Planet controller must be put in 0 slot array")]
            public BasePlanet[]         planetInSystem;
            public GameObject           lightArea;
            public GameObject           orbite;
            public BetweenPlanetLine    progress;

            public bool IsActive { get; private set; }

            public void OpenAllPlanets()
            {
                // The IsActive guard turns repeat calls into no-ops, since SetMapObjects calls
                // this for every open system each time it runs.
                if (IsActive) return;

                IsActive = true;

                for (int j = 0; j < planetInSystem.Length; j++)
                    planetInSystem[j].Open();

                lightArea.SetActive(true);
                orbite.SetActive(true);
            }

            public BasePlanet GetPlanet() { return planetInSystem[0]; }
        }

        public PlanetSystem[]   AllSystemObjects;
        public AsteroidsBelt[]  AllAsteroidsBelt;
        public SpaceStationBehaviour Station;

        void Start()
        {
            FillCurrentProgress();
        }

        public PlanetSystem GetCurrSystem()
        {
            // The index equals the number of passed systems, so it selects the system the player
            // is in: IcePlanet gives 1.
            return AllSystemObjects[GetCountOpenSystems()];
        }

        public void BuyTransferToNextPlanet()
        {
            PlanetSystem system = GetCurrSystem();
            system.progress.MoveToNextPlanet();
        }

        public void FillCurrentProgress()
        {
            int count = GetCountOpenSystems();
            for (int i = 0; i < count; i++)
            {
                AllSystemObjects[i].progress.FillAll();
            }

            // In the last system no partial fill is set up.
            if (count == AllSystemObjects.Length - 1)
                return;

            AllSystemObjects[count].progress.FillSetup(GetCurrentProgressFill());
        }

        public int GetCurrentProgressFill()
        {
            switch (GameManager.Instance.State)
            {
                // Partial fill amounts for the asteroid states; every other state gives 0.
                case ProgresStates.Asteroid_1_start: return 12;                 
                case ProgresStates.Asteroid_2_start: return 10;                 
                case ProgresStates.Asteroid_1_finish: return 19;               
                case ProgresStates.Asteroid_2_finish: return 16;                
                default: return 0;                
            }
        }

        public void SetMapObjects()
        {
            // These comparisons rely on the declaration order of ProgresStates.
            if (GameManager.Instance.State >= ProgresStates.Asteroid_1_start)
                AllAsteroidsBelt[0].Open();

            if (GameManager.Instance.State >= ProgresStates.Asteroid_2_start)
                AllAsteroidsBelt[1].Open();

            int count = GetCountOpenSystems();
            // Opens one more than the passed count: with LavaPlanet, count 2 opens systems 0
            // through 2.
            for (int i = 0; i < count + 1; i++)
            {
                AllSystemObjects[i].OpenAllPlanets();
            }
        }

        public void ShowPanelPlanet(ProgresStates level)
        {
            int id;

            switch (level)
            {
                case ProgresStates.JunglePlanet: id = 0; break;
                case ProgresStates.IcePlanet: id = 1; break;
                case ProgresStates.LavaPlanet: id = 2; break;
                case ProgresStates.WaterPlanet: id = 3; break;
                case ProgresStates.StonePlanet: id = 4; break;
                // Non-planet states show no panel.
                default: return;
            }

            AllSystemObjects[id].GetPlanet().ShowPanel();
        }

        public void DisableLightsIndicating()
        {
            for (int i = 0; i < AllAsteroidsBelt.Length; i++)
            {
                AllAsteroidsBelt[i].StopIndicate();
            }
        }

        private int GetCountOpenSystems()
        {
            switch (GameManager.Instance.State)
            {
                // Any state not listed, JunglePlanet included, counts as 0 passed systems.
                default: return 0;
                case ProgresStates.IcePlanet:
                case ProgresStates.Asteroid_1_start:
                case ProgresStates.Asteroid_1_finish: return 1;
                case ProgresStates.LavaPlanet: return 2;
                case ProgresStates.WaterPlanet: 
                case ProgresStates.Asteroid_2_start:
                case ProgresStates.Asteroid_2_finish: return 3;
                case ProgresStates.StonePlanet: return 4;
            }
        }
    }
}
