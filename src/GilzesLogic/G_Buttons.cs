/*
 * Makes an object drift from a random push at start and a stronger random push when pressed. When
 * it hits an object tagged Ground or Bullet, it plays one of three random impact sounds.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GilzesLogic
{
	[RequireComponent(typeof(Rigidbody2D))]
	public class G_Buttons : MonoBehaviour, IPointerDownHandler
	{
		private Rigidbody2D rigidbody2D;


		private void Awake ()
		{
			rigidbody2D = GetComponent<Rigidbody2D> ();
		}

		// Use this for initialization
		void Start () 
		{
			// Each axis gets a random value from −1 to 1 scaled by 2, so the impulse is at most
			// about 2.83 at a corner; the press pushes with 4.
			rigidbody2D.AddForce(new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 2f, 
			                     ForceMode2D.Impulse);
		}

		private void OnCollisionEnter2D(Collision2D coll)
		{
			if (coll.gameObject.tag == "Ground") 
			{
				// All three variants of a kind are stopped before one is picked; integer
				// Random.Range(0,3) yields 0, 1 or 2.
				AudioController.StopSound("сs_gilsa_ground_0");
				AudioController.StopSound("сs_gilsa_ground_1");
				AudioController.StopSound("сs_gilsa_ground_2");

				PlaySound("сs_gilsa_ground_" + Random.Range(0,3));
			}

			if (coll.gameObject.tag == "Bullet") 
			{
				AudioController.StopSound("сs_gilsa_gilsa_0");
				AudioController.StopSound("сs_gilsa_gilsa_1");
				AudioController.StopSound("сs_gilsa_gilsa_2");

				PlaySound("сs_gilsa_gilsa_" + Random.Range(0,3));
			}
		}

		private void PlaySound (string name)
		{
			if (!AudioController.IsSoundPlaying(name)) {
				AudioController.PlaySound (name, AudioController.StreamGroup.FX);
			}
		}

		public void OnPointerDown (PointerEventData eventData)
		{
			rigidbody2D.AddForce(new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 4f, 
			                     ForceMode2D.Impulse);
		}
	}
}
