/// <summary>
/// A vehicle's place on its route. mapnum below 0 is the previous road piece, 0 the current and
/// above 0 the next; posnum is the index in that piece's point list; type is true for the car
/// list and false for the bus list. A value type, so a copy moves on without moving the vehicle.
/// </summary>
public struct FindVPos
{
	public int mapnum;
	public int posnum;
	public bool type;
}
