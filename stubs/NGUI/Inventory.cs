// Stand-in for NGUI's inventory example classes that EquipItems, EquipRandomItem and
// UIEquipmentSlot use (InvDatabase, InvBaseItem, InvGameItem, InvEquipment, UIItemSlot), doing
// their work: items are found by id and equipped into their slots, and a slot shows its item and
// swaps it with the one carried on a click.
using System.Collections.Generic;
using UnityEngine;

public class InvBaseItem
{
	public enum Slot
	{
		None,
		Weapon,
		Shield,
		Body
	}

	public int id16;
	public string name;
	public Slot slot;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}

public class InvGameItem
{
	/// <summary>
	/// Rolled qualities are the ones below Handmade.
	/// </summary>
	public enum Quality
	{
		Broken,
		Worn,
		Sturdy,
		Fine,
		Handmade
	}

	public readonly int id;
	public readonly InvBaseItem baseItem;
	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;

	public InvGameItem(int id, InvBaseItem baseItem)
	{
		this.id = id;
		this.baseItem = baseItem;
	}

	public string name { get { return quality + " " + baseItem.name; } }
}

/// <summary>
/// Every database in the scene is listed; items are found by their id.
/// </summary>
public class InvDatabase : MonoBehaviour
{
	static readonly List<InvDatabase> all = new List<InvDatabase>();

	public List<InvBaseItem> items = new List<InvBaseItem>();

	void Awake()
	{
		all.Add(this);
	}

	public static InvDatabase[] list
	{
		get
		{
			all.RemoveAll(db => !db);
			return all.ToArray();
		}
	}

	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in list)
		{
			foreach (InvBaseItem item in db.items)
			{
				if (item.id16 == id)
				{
					return item;
				}
			}
		}
		return null;
	}
}

/// <summary>
/// One item a slot.
/// </summary>
public class InvEquipment : MonoBehaviour
{
	readonly Dictionary<InvBaseItem.Slot, InvGameItem> slots = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	/// <summary>
	/// Puts the item into its own slot and gives back what was there; an item with no slot is
	/// given back.
	/// </summary>
	public InvGameItem Equip(InvGameItem item)
	{
		return item.baseItem.slot == InvBaseItem.Slot.None ? item : Replace(item.baseItem.slot, item);
	}

	/// <summary>
	/// Gives back the slot's item; an item that belongs to another slot is given back instead.
	/// </summary>
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (item != null && item.baseItem.slot != slot)
		{
			return item;
		}
		InvGameItem prev = GetItem(slot);
		slots[slot] = item;
		return prev;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		InvGameItem item;
		return slots.TryGetValue(slot, out item) ? item : null;
	}
}

/// <summary>
/// Shows the observed item's name on its label; a click puts down the item carried and picks up
/// the one the slot gives back.
/// </summary>
public abstract class UIItemSlot : MonoBehaviour
{
	static InvGameItem carried;

	public UILabel label;

	protected abstract InvGameItem observedItem { get; }

	protected abstract InvGameItem Replace(InvGameItem item);

	internal static void Reset()
	{
		carried = null;
	}

	void OnClick()
	{
		carried = Replace(carried);
	}

	void Update()
	{
		InvGameItem item = observedItem;
		if (label != null)
		{
			label.text = item == null ? string.Empty : item.name;
		}
	}
}
