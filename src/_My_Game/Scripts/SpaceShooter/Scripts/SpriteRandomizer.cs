/*
 * Assigns a random sprite from the list on each enable. The static prevIndex is shared by all
 * instances, so two consecutive enables never show the same sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteRandomizer : MonoBehaviour
{
	
	[SerializeField] private List<Sprite> Sprites;
	private static int prevIndex;
	void OnEnable()
	{
		var index = Random.Range(0, Sprites.Count);
		while (index == prevIndex && Sprites.Count > 1)
		{
			index = Random.Range(0, Sprites.Count);
		}
		prevIndex = index;
		GetComponent<SpriteRenderer>().sprite = Sprites[index];
	}
}
