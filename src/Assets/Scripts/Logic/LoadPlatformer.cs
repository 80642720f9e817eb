using FenveFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using SpaceMap;
using DG.Tweening;

namespace Platformer
{
    public static class LoadPlatformer
    {
        static System.Action<bool> LoadScene;

        public static void LoadContinuation(Scenes loadScene)
        {
#if UNITY_EDITOR
            Debug.Log("Игра началась c самого начала");
#endif


            DOTween.ClearCachedTweens();

            string planetName = SaveManager.GetPlanetName(loadScene.ToString());


            if (string.IsNullOrEmpty(planetName))
            {
                TableOfResults.Instance.ResumeTimer();
                SceneLoader.Instance.SwitchToScene(loadScene);
            }
            else
            {
                string lastSceneName;
                int needPoint;

                SaveManager.GetSavedPointOnPlanet(planetName, out lastSceneName, out needPoint);

                TableOfResults.Instance.ResumeTimer(planetName);

                SceneLoader.Instance.SwitchToScene(Utils.ToEnum<Scenes>(lastSceneName));
            }



        }

        public static void Load(Scenes loadScene)
        {
#if UNITY_EDITOR
            Debug.Log("Игра началась c самого начала");
#endif			

            //Удаляем точку сохранения ТОЛЬКО в данном мире
            string planetName = SaveManager.GetPlanetName(loadScene.ToString());

            if (!string.IsNullOrEmpty(planetName))
                SaveManager.ClearSavedPointOnPlanetByPlanet(planetName);

            TableOfResults.Instance.ResumeTimer();

            SaveManager.SaveData();

            SceneLoader.Instance.SwitchToScene(loadScene);
        }

        public static void SwitchSceneAsync(Scenes goToScene, bool loadIfReady = true)
        {
        }

        public static void ApplySwitchScene(Scenes goToScene)
        {
            SceneLoader.Instance.SwitchToScene(goToScene, SceneLoader.TransitionMethod.Tween, 0.2f);
        }

        public static void SwitchScene(Scenes goToScene)
        {
            SceneLoader.Instance.SwitchToScene(goToScene, SceneLoader.TransitionMethod.Tween, 0.5f);
        }


        public static void ReturntToLastCheckPoint()
        {
            string currSceneName = SaveManager.GetCurrSceneName();
            string planetName = SaveManager.GetPlanetName(currSceneName);

            string lastSceneName;
            int needPoint;

            SaveManager.GetSavedPointOnPlanet(planetName, out lastSceneName, out needPoint);

            if (string.IsNullOrEmpty(lastSceneName))
            {
                SwitchScene(SaveManager.GetFirstSceneOnPlanet(planetName));
                TableOfResults.Instance.StartTimer();
            }
            else
            {
                try
                {
                    //пауза в таймере если это сохраненная точка
                    TableOfResults.Instance.ResumeTimer(planetName);
                }
                catch
                {

                }

                if (lastSceneName == currSceneName && !PlayerController.CurrentPlayer.statsPlayer.IsHardMove())
                    //Если пришли с смерти игрока, и режим HardMove выключен, то при ресете лучше просто вернуть игрока 
                    //на точку а не ресетать всю сцену
                    PlayerController.CurrentPlayer.statsPlayer.SpawnOnPoint();
                else
                {
#if UNITY_EDITOR
                    Debug.Log("Перешли с НЕ ПОСЛЕДЕНЕГО а последней еще не вернулись");
#endif
                    SwitchScene(Utils.ToEnum<Scenes>(lastSceneName));
                }
            }
        }

        public static void ReloadCurrentPlanet()
        {
            string planetName = SaveManager.GetPlanetName(SaveManager.GetCurrSceneName());

            SwitchScene(SaveManager.GetFirstSceneOnPlanet(planetName));
        }

        public static void SetFinalPlanet(ProgresStates currPlanet)
        {
            DontDestroyThis.destroyOnNextScene = true;

            string currSceneName = SaveManager.GetCurrSceneName();
            string planetName = SaveManager.GetPlanetName(currSceneName);

            SaveManager.SetDonePlanet(planetName);
            SaveManager.ClearSavedPointOnPlanetByPlanet(planetName);

            PlayerController.CurrentPlayer.statsPlayer.SetTempSpawnPoint(0);

            try
            {
                TableOfResults.Instance.ShowTable(currPlanet);
            }
            catch
            {

            }

            PlatformerUI.Instance.lootController.SaveConsumableAmount();

            if (!PlayerController.CurrentPlayer.statsPlayer.IsAlreadyDying() && GooglePlayGamesManager.IsAuthed())
            {
                //Если игрок жив значит прошел - выдаем достижение
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID", 100.0f, (bool success) =>
                {
                });
            }




        }

        public static void SwitchSceneToSaveFrien(Scenes sceneFriendSaved)
        {
            //тут же включить достижение - спас друга
            try
            {
                TableOfResults.Instance.InitAchivmentSaveFriend();
            }
            catch
            {

            }

            SwitchScene(sceneFriendSaved);
        }
    }
}
