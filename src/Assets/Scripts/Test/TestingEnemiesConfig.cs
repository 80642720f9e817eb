/*
 * A test panel for enemy prefabs. The dropdown picks a prefab and its health, damage and speed are
 * shown in input fields; spawning writes the edited values back and instantiates the prefab at
 * spawnEnemyPoint.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Platformer.Enemy
{
    public class TestingEnemiesConfig : MonoBehaviour
    {
        public List<GameObject> enemiesPrefabs;

        public Transform spawnEnemyPoint;

        public Dropdown selectEnemy;

        [Header("Stats")]
        public InputField HP;
        public InputField DMG;
        public InputField MS;

        // Start is called before the first frame update
        void Start()
        {
            OnSelectedEnemy(0);
        }

        public void SpawnCurrentEnemy()
        {
            // Values are written onto the prefab's own components before Instantiate, so the new
            // enemy and every later spawn of that prefab carry them.
            var groundEnemy = enemiesPrefabs[selectEnemy.value].GetComponent<EnemyGroundCore>();

            var enemyStats = enemiesPrefabs[selectEnemy.value].GetComponent<StatsSystem>();
            if (float.TryParse(HP.text, out float health)) enemyStats.SetMaxHealth(health);

            HP.text = enemyStats.MaxHealth.ToString();

            if (groundEnemy)
            {
                // float.TryParse sets the field to 0 when the text does not parse, so an invalid
                // entry zeroes damage or speed. Health, by contrast, changes only on a successful
                // parse.
                float.TryParse(DMG.text, out groundEnemy.damage);
                DMG.text = groundEnemy.damage.ToString();
                float.TryParse(MS.text, out groundEnemy.movementSpeed);
                MS.text = groundEnemy.movementSpeed.ToString();
            }
            else
            {
                // Any prefab without EnemyGroundCore is expected to have EnemyFlyCore here.
                var flyEnemy = enemiesPrefabs[selectEnemy.value].GetComponent<EnemyFlyCore>();

                float.TryParse(DMG.text, out flyEnemy.damage);
                DMG.text = flyEnemy.damage.ToString();
                float.TryParse(MS.text, out flyEnemy.movementSpeed);
                MS.text = flyEnemy.movementSpeed.ToString();
            }

            GameObject spawnedEnemy = Instantiate(enemiesPrefabs[selectEnemy.value]);


            spawnedEnemy.transform.position = spawnEnemyPoint.position;
        }

        public void OnSelectedEnemy(int id)
        {
            // The dropdown's current value picks the prefab; the id argument is not read.
            var groundEnemy = enemiesPrefabs[selectEnemy.value].GetComponent<EnemyGroundCore>();

            HP.text = enemiesPrefabs[selectEnemy.value].GetComponent<StatsSystem>().MaxHealth.ToString();


            if (groundEnemy)
            {
                DMG.text = groundEnemy.damage.ToString();
                MS.text = groundEnemy.movementSpeed.ToString();
            }
            else
            {
                var flyEnemy = enemiesPrefabs[selectEnemy.value].GetComponent<EnemyFlyCore>();

                if (flyEnemy)
                {
                    DMG.text = flyEnemy.damage.ToString();
                    MS.text = flyEnemy.movementSpeed.ToString();
                }
            }

        }
    }
}
