/// <summary>
/// What a store item is, which decides what choosing it does.
/// </summary>
public enum ItemType
{
	character,
	hilt,
	background,
	nonSelectable,
}
