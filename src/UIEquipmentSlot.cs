using UnityEngine;

/// <summary>
/// Slot associated with an inventory.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	/// <summary>
	/// With no equipment assigned, observedItem is null and the slot draws empty.
	/// </summary>
	public InvEquipment equipment; // Source of items for this slot
	public InvBaseItem.Slot slot;  // Equipment slot type

	/// <summary>
	/// Draw that item!
	/// </summary>

	protected override InvGameItem observedItem { get { return (equipment != null) ? equipment.GetItem(slot) : null; } }

	/// <summary>
	/// The 'drop' call should return whatever item was dropped.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item)
	{
		// With no equipment, the dropped item is returned unchanged, so it stays with the caller.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
