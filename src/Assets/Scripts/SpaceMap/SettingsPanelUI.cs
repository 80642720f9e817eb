/*
 * Start and Update are empty, so the component has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelUI : MonoBehaviour
{
	void Start () {
    }

    void Update () {
		
	}
}
