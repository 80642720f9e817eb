namespace Platformer.UI
{
	/// <summary>
	/// The panel slot for one loot kind. Clicks and single pick-ups go through here.
	/// </summary>
	public interface ILootInPanel
	{
		void         OnClickLoot();
		void         PickUpOne  (); //add one object to panel
		
		void         IndicateThePossibilityToUse();
		bool         IsPossibilityToUse();        //indicate only after read amount of slot
		string       GetLootName();
		UnityEngine.Sprite        GetPickOneSprite();
	}
}//namespacr
