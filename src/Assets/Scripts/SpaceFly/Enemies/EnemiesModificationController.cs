/*
 * Tints enemy projectiles and enemy engine flames with one colour picked from the current
 * modification stage. SetEnemiesModificetionStage picks the colour, stores the stage and rebuilds
 * the bee and kamikaze lists from their pool children. It then calls ChangeShellsColor and
 * ChangeFlamesColor, which both read the shared _currentColor. The flame step iterates the rebuilt
 * lists, so it must run after them.
 */
using UnityEngine;
using SpaceFly.Enemies.Bee;
using SpaceFly.Enemies.Shark;
using SpaceFly.Enemies.Kamikadze;
using SpaceFly.Enemies.Bomber;
using System.Collections.Generic;

namespace SpaceFly.GameController
{
	public class EnemiesModificationController : MonoBehaviour
	{
		
		public SharkController shark;
		public BomberController bomber;
		public Transform beesPool;
		public Transform kamikadzesPool;
		
		[SerializeField]
		private Transform enemyShellsPool;

		[SerializeField]
		private Transform enemyShellsTPool;

		[SerializeField]
		private Transform enemyArrowsPool;

		[SerializeField]
		private Transform enemyBombsPool;

		[HideInInspector]
		public EnemiesModification modificationStage;

		private List<BeeController> bees;
		private List<KamikadzeController> kamikadzes;
		
	    /// <summary>
	    /// Shared tint read by both Change methods; it starts as opaque white, the same value
	    /// STAGE1 sets.
	    /// </summary>
	    Color _currentColor = new Color32(255, 255, 255, 255);
		
		
		public enum EnemiesModification
		{
			STAGE1,
			STAGE2,
			STAGE3,
			STAGE4,
			STAGE5
		}
		
		
		public void SetEnemiesModificetionStage(EnemiesModification modification)
		{
			// An enum value with no case leaves the previous colour in place, but the stage and
			// the recolouring below still go ahead.
			switch (modification)
			{
				case EnemiesModification.STAGE1:
					_currentColor = new Color32(255, 255, 255, 255);
					break;
				case EnemiesModification.STAGE2:
					_currentColor = new Color32(000, 90, 000, 255);
					break;
				case EnemiesModification.STAGE3:
					_currentColor = new Color32(000, 230, 255, 255);
					break;
				case EnemiesModification.STAGE4:
					_currentColor = new Color32(255, 120, 000, 255);
					break;
				case EnemiesModification.STAGE5:
					_currentColor = new Color32(255, 120, 000, 255);
					break;
				default:
					break;
			}
			
			modificationStage = modification;
			
			// Rebuilt on every stage change from the pool's direct children, so enemies added to
			// the pool since the last call also get the new flame colour.
			kamikadzes = new List<KamikadzeController>();
			
			foreach (Transform objEnemy in kamikadzesPool)
			{
				kamikadzes.Add(objEnemy.GetComponent<KamikadzeController>());
			}
			
			bees = new List<BeeController>();
			
			foreach (Transform objEnemy in beesPool)
			{
				bees.Add(objEnemy.GetComponent<BeeController>());
			}
			
			// Order matters: the bee and kamikaze lists filled just above are what
			// ChangeFlamesColor walks.
			ChangeShellsColor();
			ChangeFlamesColor();
		}
		
		
		/// <summary>
		/// Every direct child of each of the four pools needs a SpriteRenderer. Transform
		/// enumeration includes inactive children, so pooled projectiles that are waiting to spawn
		/// already carry the tint.
		/// </summary>
		private void ChangeShellsColor()
		{
			foreach (Transform enemyShell in enemyShellsPool)
			{
				enemyShell.GetComponent<SpriteRenderer>().color = _currentColor;
			}
			
			foreach (Transform enemyShell in enemyShellsTPool)
			{
				enemyShell.GetComponent<SpriteRenderer>().color = _currentColor;
			}
			
			foreach (Transform enemyShell in enemyArrowsPool)
			{
				enemyShell.GetComponent<SpriteRenderer>().color = _currentColor;
			}
			
			foreach (Transform enemyShell in enemyBombsPool)
			{
				enemyShell.GetComponent<SpriteRenderer>().color = _currentColor;
			}
		}
		
		private void ChangeFlamesColor()
		{
			shark.SetFlameColor(_currentColor);
			bomber.SetFlamesColor(_currentColor);
			kamikadzes.ForEach(
				delegate(KamikadzeController kamikadze)
				{
					kamikadze.SetFlameColor(_currentColor);
				}
			);
			
			bees.ForEach(
				delegate(BeeController bee)
				{
					bee.SetFlameColor(_currentColor);
				}
			);
		}
		
	}
}
