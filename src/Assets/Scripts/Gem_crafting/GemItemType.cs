// the "type" strings of GemsData rows
public enum GemItemType
{
	gem,
	portal,
	prey
}
