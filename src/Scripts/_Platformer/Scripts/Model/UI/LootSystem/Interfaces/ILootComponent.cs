namespace Platformer.UI
{
	/// <summary>
	/// One kind of loot, with its name, usability, selection and a saved amount.
	/// </summary>
	public interface ILootComponent
	{
		bool   Apply                 (); //return true if item used
		bool   IsCanNowUsed          ();
		
		string GetLootName           ();
		
		void   SetObjectActive       (bool isActive);
		bool   IsSelected            (); //this item was selected agains another items
		
		void   OnPickUp              (int amount); //add possibility to apply loot object without taking it
		
		bool   IsNeedUseFirstItem    (); //for heals
		
		int    LoadAmountPrefs       (); //save/load from the playerPrefs
		void   SaveAmountPrefs       (int currAmount);
	}
}//namespacr
