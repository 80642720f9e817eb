/*
 * Scrolls background tiles left at scrollSpeed units per second, and recycles each tile that
 * reaches -scrollOffset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceFly
{
	public class BackgroundScroller : MonoBehaviour
	{
		public List<Transform> backgrounds;
		public SpriteRenderer jumpingImage;
		public float scrollOffset;
		public float scrollSpeed;
		
		void Update()
		{
			// A recycled tile is placed scrollOffset beyond the last tile and moved to the end of
			// the list. Iterating backward keeps it from being revisited this frame.
			for (var i = backgrounds.Count - 1; i >= 0; i--)
			{
				var background = backgrounds[i];
				background.transform.position -= new Vector3(scrollSpeed * Time.deltaTime, 0, 0);
				if (background.transform.position.x <= -scrollOffset) {
					Transform lastBGransform = backgrounds [backgrounds.Count - 1];
					background.transform.position =  lastBGransform.transform.position + new Vector3(scrollOffset,0);
					backgrounds.RemoveAt (i);
					backgrounds.Add (background);
				}
			}
		}
		
	}
}
