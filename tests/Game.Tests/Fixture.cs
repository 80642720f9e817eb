// Loads a scene the way the player does: a fresh engine, the player's builders, then frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GamePlayer;
using GooglePlayGames;
using Platformer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Fixture
    {
        /// <summary>The save folder of this test run (the game reads its path once).</summary>
        public static readonly string Saves = Path.Combine(Path.GetTempPath(), "SpaceDogsTests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Set before anything reads the path, since the game reads it only once.
        /// </summary>
        static Fixture() => Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Saves);

        /// <summary>A fresh engine and an empty save folder (a first start), then the scene loaded.</summary>
        public static void Load(string scene)
        {
            // Deleting the whole folder removes every save of the previous test.
            if (Directory.Exists(Saves)) Directory.Delete(Saves, true);
            Directory.CreateDirectory(Saves); // the device's data folder is always there
            Restart(scene);
        }

        /// <summary>A new start of the game on the saves that are there, at that scene; signedIn: the player is signed in to
        /// Google Play Games before the game starts (the test's own call).</summary>
        public static void Restart(string scene, bool signedIn = false)
        {
            EngineHost.Reset();
            // A fixed seed, so random spawns repeat from test to test.
            UnityEngine.Random.InitState(12345); // the same numbers at each start, whichever tests ran before
            // Every start is signed out unless the test asks otherwise.
            PlayGamesPlatform.Instance.SignOutForTest();
            if (signedIn) PlayGamesPlatform.Instance.SignInForTest();
            // Forces the save to be read from disk again.
            SaveManager.saveData = null;
            // Reset because the flag is static and survives the engine reset.
            DontDestroyThis.destroyOnNextScene = false;
            SceneBuilders.RegisterAll();
            EngineHost.LoadScene(scene);
        }

        /// <summary>A platformer level started afresh, then that much game time.</summary>
        public static void StartLevel(string scene, float seconds = 2f)
        {
            Load(scene);
            EngineHost.Run(seconds);
        }

        public static PlayerController Player => PlayerController.CurrentPlayer;

        /// <summary>The level's joysticks' bases on the screen, and the stick's reach in pixels.</summary>
        public static readonly Vector2 MoveStick = new Vector2(310f, 140f), AttackStick = new Vector2(1610f, 140f);
        public const float Reach = 100f;

        /// <summary>Frames until the condition holds, at most that long; whether it held.</summary>
        public static bool Until(Func<bool> condition, float seconds)
        {
            // seconds * 60 frames at 1/60 s each: 2.5 s is 150 frames. The condition is checked
            // again after the loop, so holding on the last frame counts.
            for (int frame = 0; frame < seconds * 60f && !condition(); frame++) EngineHost.Frame();
            return condition();
        }

        /// <summary>The finger lifted (it takes the frame it went down in, and one more), then that much game time.</summary>
        public static void Lift(float seconds = 0.05f)
        {
            EngineHost.Release();
            EngineHost.Run(seconds);
        }

        /// <summary>The player fires with the attack joystick pushed by (dx, dy), letting go to reload as it runs dry, until done.</summary>
        public static bool Shoot(float dx, float dy, Func<bool> done, float seconds)
        {
            // Time.time is scaled game time. Each round lifts, pushes, fires up to 2.5 s, lifts to
            // reload, then waits up to 0.5 s.
            for (float time = Time.time + seconds; Time.time < time && !done(); Until(done, 0.5f))
            {
                Lift();
                EngineHost.Touch(AttackStick.x + dx, AttackStick.y + dy);
                Until(done, 2.5f);
                Lift();
            }
            return done();
        }

        /// <summary>A value the scene holds (a private or serialised field).</summary>
        public static T Field<T>(object target, string name)
        {
            // GetField does not return a base class's private fields, so each type in the chain is
            // searched on its own.
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is FieldInfo f)
                    return (T)f.GetValue(target);
            throw new MissingFieldException(name);
        }
    }

    /// <summary>Fails a test whose run logged an error or an exception that the test did not take out of Errors.</summary>
    public abstract class NoErrorsLogged : IDisposable
    {
        protected readonly List<string> Errors = new List<string>();

        protected NoErrorsLogged() => Debug.Logged += OnLogged;

        void OnLogged(string text, LogType type)
        {
            // Warnings and plain logs never fail a test.
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(text);
        }

        public virtual void Dispose()
        {
            // Unsubscribed first, because the assert below throws.
            Debug.Logged -= OnLogged;
            Assert.Empty(Errors);
        }

        protected static string Scene => SceneManager.GetActiveScene().name;

        protected static void Click(string path)
        {
            GameObject target = EngineHost.FindPath(path);
            // A clear message instead of a null reference inside Click.
            Assert.True(target != null, "no object at " + path);
            EngineHost.Click(target);
        }
    }
}
