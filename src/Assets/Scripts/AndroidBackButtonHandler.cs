public static class AndroidBackButtonHandler
{
	public static bool IsBackButtonEnabled = true;
	public static bool IsInputEnabled = true;
}
