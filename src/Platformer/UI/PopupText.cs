/*
 * Shows short-lived floating text through immediate-mode GUI. ShowText converts the target's world
 * position to GUI coordinates and attaches a PopupTextComponent to the target. The component
 * drifts upward, draws the text over a black offset copy, and removes itself after one second.
 * Start builds the shared styles only after the first frame ends, and ShowText copies them, so it
 * needs to be called after that.
 */
namespace Platformer.UI
{
	using UnityEngine;
	using System.Collections;

	public class PopupText : MonoBehaviour
	{

		public class PopupTextComponent : MonoBehaviour
		{
		
			public GUIStyle styleText;

			public GUIStyle styleOutline;

			public string text;

			public Vector3 screanPointPosition;

			void Start()
			{
				// Removes only this component after one second; the GameObject stays.
				Destroy(this, 1f);
			}

			void Update()
			{
				// GUI y grows downward, so subtracting moves the text up, about 180 px over its
				// one-second life.
				screanPointPosition.y -= 180f * Time.deltaTime;
			}

			void OnGUI()
			{
				// The black copy is drawn first, 1 px left and 1 px lower, so the colored text
				// sits on top.
				GUI.Label(new Rect(screanPointPosition.x - 1f, screanPointPosition.y + 1f, 300f, 100f), text, styleOutline);
				GUI.Label(new Rect(screanPointPosition.x, screanPointPosition.y, 300f, 100f), text, styleText);
			}
		}

		[SerializeField]
		private Font popupFont;

		private GUIStyle styleText;

		private GUIStyle styleTextColor;

		private GUIStyle styleOutline;

		IEnumerator Start()
		{
			yield return new WaitForEndOfFrame();
			styleText = new GUIStyle();
			styleText.font = popupFont;
			styleText.normal.textColor = new Color(0.8f, 0.8f, 0.8f);
			styleText.alignment = TextAnchor.UpperLeft;

			styleOutline = new GUIStyle();
			styleOutline.normal.textColor = Color.black;
			styleOutline.font = popupFont;

			styleOutline.alignment = TextAnchor.UpperLeft;
			// The size scales with screen width against 1920: 1920 px gives 50, and 1280 px gives
			// 33 after truncation.
			int fontSize = (int)(50f * Screen.width / 1920.0f);
			styleText.fontSize = fontSize;
			styleOutline.fontSize = fontSize;

			styleTextColor = new GUIStyle();
			styleTextColor.font = popupFont;
			styleTextColor.normal.textColor = new Color(0.8f, 0.8f, 0.8f);
			styleTextColor.alignment = TextAnchor.UpperLeft;
			styleTextColor.fontSize = fontSize;
		}

		public void ShowText(string text, GameObject parentObj, Color color)
		{
			PopupTextComponent popupTextComponent = parentObj.AddComponent<PopupTextComponent>();
			popupTextComponent.text = text;
			// Copies the style so a per-call color does not change the shared one; the outline
			// style is shared.
			popupTextComponent.styleText = new GUIStyle(styleTextColor);
			popupTextComponent.styleText.normal.textColor = color;
			popupTextComponent.styleOutline = styleOutline;
			Vector3 pos = Camera.main.WorldToScreenPoint(parentObj.transform.position);
			// Screen space starts at the bottom left and GUI space at the top left, so y is
			// flipped.
			pos.y = Screen.height - pos.y;
			// Random left shift of up to 5% of screen height, e.g. up to 54 px at 1080, so popups
			// on the same object do not overlap exactly.
			pos.x -= Random.Range(0f, Screen.height * 0.05f);
			popupTextComponent.screanPointPosition = pos;
		}

		public void ShowText(string text, GameObject parentObj)
		{
			PopupTextComponent popupTextComponent = parentObj.AddComponent<PopupTextComponent>();
			popupTextComponent.text = text;
			popupTextComponent.styleText = styleText;
			popupTextComponent.styleOutline = styleOutline;
			Vector3 pos = Camera.main.WorldToScreenPoint(parentObj.transform.position);
			pos.y = Screen.height - pos.y;
			pos.x -= Random.Range(0f, Screen.height * 0.05f);
			popupTextComponent.screanPointPosition = pos;
		}

	}

}
