/*
 * Satellite on the space map whose conquered state is read from the save each time it opens. When
 * conquered, it shows the miner's crystal fill and, while on screen, launches a mining effect
 * every ten seconds. When not conquered, it shows the under-attack effect.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SpaceMap
{
	[RequireComponent(typeof(Miner))] 
	public class Satelite : BasePlanet
	{
		public GameObject underAttackEffect;
		public MiningSatelateEffect miningSatelateEffect;

		private Miner miner;
		
		private void Awake()
		{
			miner = GetComponent<Miner>();
		}
		
		public override void Open()
		{
			wasCouquered = SaveManager.IsConqueredState(NAME);
			base.Open();
			miner.ActivateSatelite();
			
			if (wasCouquered)
			{
				planetIndicators.SetAmountCrystals(miner.GetAmountPercet());
				var sprite = GetComponent<SpriteRenderer>();
				if (sprite.isVisible)
				{
					StartVisualMining();
				}
			}

			miner.UpdateWorldTimer();
			
			planetIndicators.SetActiveCrystalMining(wasCouquered);
			underAttackEffect.SetActive(!wasCouquered);
		}

		private void ActivateVisualMining()
		{
			miningSatelateEffect.Activate(transform.position);
		}

		private void StartVisualMining()
		{
			CancelInvoke("ActivateVisualMining");
			// Cancels first so repeated calls never stack invokes. The first effect comes after a
			// random 1 to 5 seconds, then every 10 seconds.
			InvokeRepeating("ActivateVisualMining", Random.Range(1, 5f), 10f);
		}

		#region Visual
		private void OnBecameVisible() {
			if (wasCouquered)
			{
				StartVisualMining();
			}
		}

		private void OnBecameInvisible() {
			if (wasCouquered)
			{
				CancelInvoke("ActivateVisualMining");
			}
		}
		#endregion
		
		public override ObjectType GetObjectType()
		{
			return ObjectType.Satelite;
		}

		public override Miner GetMiner()
		{
			return miner;
		}
	}

}
