/*
 * Each A key press hides all children and shows one by index, cycling 1 to 12 and then back to 0,
 * so at least 13 children are needed.
 */
using UnityEngine;

namespace SpaceMap
{
    public class LightAreaTest : MonoBehaviour
    {
        int counter = 0;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                foreach(Transform child in transform)
                    child.gameObject.SetActive(false);

                counter++;
                if (counter > 12)
                    counter = 0;

                transform.GetChild(counter).gameObject.SetActive(true);
            }
        }
    }
}
