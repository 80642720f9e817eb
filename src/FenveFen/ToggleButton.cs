/*
 * Base for Toggle-driven buttons: subclasses receive user changes through OnValueChanged and set
 * the toggle from code through SetToggle without that change being reported back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenveFen
{
	[RequireComponent(typeof(Toggle))]
	public abstract class ToggleButton : MonoBehaviour
	{
		protected Toggle toggle;
		private bool settingToggle = false;

		protected virtual void Awake()
		{
			toggle = GetComponent<Toggle>();
			// once only, a copy of the object included
			toggle.onValueChanged.RemoveListener(OnToggleChanged);
			toggle.onValueChanged.AddListener(OnToggleChanged);
		}

		protected abstract void OnValueChanged(bool param);

		protected void SetToggle(bool value)
		{
			// Setting isOn raises onValueChanged at once, so this flag keeps a change made from
			// code from reaching OnValueChanged.
			settingToggle = true;
			toggle.isOn = value;
			settingToggle = false;
		}

		private void OnToggleChanged(bool value)
		{
			if (!settingToggle)
				OnValueChanged(value);
		}
	}
}//FenveFen
