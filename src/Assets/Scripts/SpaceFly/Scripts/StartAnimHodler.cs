/*
 * Runs the level's opening animation and hands control to gameplay when it ends. Awake picks the
 * long or short intro through animator triggers. The public methods show or hide objects, start
 * the planet-name text, remove the intro corvette and camera, and start enemy spawning.
 * StartMovement switches from the animated ship to the player-controlled ship and starts its fire
 * and asteroid spawning.
 */
using UnityEngine;
using SpaceFly;
using SpaceFly.GameController;

/// <summary>
/// it is the "Init" пре начале игрового процеика корабль азлетает на поля где будет проходить битва затем спавнятся(активируются) враждебные обьекты!!!
/// </summary>
public class StartAnimHodler : MonoBehaviour
{
    public GameObject[] itemsToManipulate;
    public GameObject corvete;
    public GameObject spaceShip;
    public SpaceShipAttackBehaviour spaceShipAttack;
    public GameObject secondaryCamera;
    public Animator animator;

    public GameObject health;

    void Awake()
    {
        ActivateNeededAnimation();
    }

    public void Hide()
    {
        for (int itemIndex = 0; itemIndex < itemsToManipulate.Length; itemIndex++)
        {
            itemsToManipulate[itemIndex].SetActive(false);
        }
    }

    public void Show()
    {
        for (int itemIndex = 0; itemIndex < itemsToManipulate.Length; itemIndex++)
        {
            itemsToManipulate[itemIndex].SetActive(true);
        }
    }

    public void StartAnimText()
    {
        // The comics controller is checked first here, while SpawnEnemies checks the SpaceFly
        // controller first.
        if (SpaceFlyComicsController.instance)
        {
            StartCoroutine(SpaceFlyComicsController.instance.AnimNamePlanet2(0.04f));
        }
        else
        {
            StartCoroutine(SpaceFlyController.instance.AnimNamePlanet(0.04f));
        }
    }

    public void SpawnEnemies()
    {
        // The intro corvette and second camera are destroyed before the attack starts.
        Destroy(corvete);
        Destroy(secondaryCamera);

        if (SpaceFlyController.instance)
        {
            SpaceFlyController.instance.StartAttack();
        }
        else
        {
            SpaceFlyComicsController.instance.StartAttack();
        }
    }

    public void StartMovement()
    {
        // The animator is turned off before the ship controller is enabled.
        animator.enabled = false;
        spaceShip.GetComponent<SpaceShipController>().enabled = true;
        if (health != null)
            health.SetActive(true);
        SpawnEnemies();
        spaceShipAttack.StartAttack();

        // Asteroid spawning starts last, after the enemies and the ship's fire.
        AsteroidPool.Inst.StartSpawning();
    }


    void ActivateNeededAnimation()
    {
        if (SpaceFlyComicsController.instance)
        {
            // The comics scene always plays the long intro.
            animator.SetTrigger("long_Animation");
        }
        else
        {
            // Outside comics, the long intro plays only while the saved key is missing; the key is
            // stored right after, so every later run uses the short trigger.
            string value = PlayerPrefs.GetString("animation_spaceFly1", "none");
            if (value.Equals("none"))
            {
                animator.SetTrigger("long_Animation");
                PlayerPrefs.SetString("animation_spaceFly1", "played_once");
            }
            else
            {
                animator.SetTrigger("short_Animation");
            }
        }
    }
}
