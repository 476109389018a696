using UnityEngine;

/// <summary>
/// This script demonstrates adding items to the Inventory system.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	/// <summary>
	/// List of items by their ID that the character will start equipped with.
	/// </summary>

	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			// First item set as the primary weapon
			InvEquipment eq = GetComponent<InvEquipment>();
			// Adds InvEquipment when the object has none, so equipping always has a target.
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// Integer Random.Range excludes its upper bound, so quality runs from 0 to one below
			// Handmade.
			int max = (int) InvGameItem.Quality.Handmade;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem baseItem = InvDatabase.FindByID(id);

				if (baseItem != null)
				{
					// Create an item and equip it
					InvGameItem item = new InvGameItem(id, baseItem);
					item.quality = (InvGameItem.Quality)Random.Range(0, max);
					item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
					eq.Equip(item);
				}
				else
				{
					// An unknown ID is skipped with a warning, and the other IDs are still
					// equipped.
					Debug.LogWarning("Can't resolve the item ID of " + id);
				}
			}
		}

		// No point in keeping this script around
		Destroy(this);
	}
}
