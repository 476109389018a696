/*
 * Equips a randomly picked item from the first database's list onto the assigned equipment when
 * clicked, with a random quality and an item level drawn from that item's range.
 */
using UnityEngine;

/// <summary>
/// This script demonstrates adding items to the Inventory system.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;
	
	void OnClick ()
	{
		if (equipment == null) return;
		var list = InvDatabase.list[0].items;
		if (list.Count == 0) return;

		// Quality is drawn below Handmade, since integer Random.Range excludes its upper bound.
		int max = (int)InvGameItem.Quality.Handmade;
		int rand = Random.Range(0, list.Count);
		InvBaseItem baseItem = list[rand];

		InvGameItem item = new InvGameItem(rand, baseItem);
		item.quality = (InvGameItem.Quality)Random.Range(0, max);
		item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
		equipment.Equip(item);
	}
}
