/*
 * Renderer control for an entity. Facing is set through a settable flag plus flip and set methods.
 * It also covers visibility, a hit flash, normal and black colors with resets to default, a death
 * visual built from the attack effect and the entity, and an emergence effect.
 */
using Platformer;
using UnityEngine;

namespace Platformer
{
	public interface IRendererHandler
	{
		                //here incapsulation isn't handle, bool - is the var of any unity component
		bool            IsRotatedRight {get; set;}

		void            FlipFaceRotate ();
		void            SetFaceRotate  (bool isFaceRotatedRight);

		bool            IsVisible { get; }
		void            OnActiveEntity ();
		
		void            ShowFlashHit ();
		void            SetColorDefault ();
		void            SetColor_BlackDefault ();
		void            SetColor (Color newColor);
		void            SetColor_Black (Color newColorBlack);
		
		void            SetDieEntity (Platformer.Attack.IUniqueAttack effectComponent, Platformer.Enemy.EnemyCore entity);
		
		void            EmergenceEntity ();
	}
}//namespace
