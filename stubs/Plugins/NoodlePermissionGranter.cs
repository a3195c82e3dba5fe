// Stands in for the NoodlePermissionGranter Android runtime-permission plugin: a machine without Android, so no
// permission is granted and a request is answered at once with PermissionRequestCallback(false).
using System;

public class NoodlePermissionGranter
{
	public enum NoodleAndroidPermission
	{
		WRITE_EXTERNAL_STORAGE
	}

	public static Action<bool> PermissionRequestCallback;

	public static bool IsPermissionGranted(NoodleAndroidPermission permission)
	{
		return false;
	}

	public static void GrantPermission(NoodleAndroidPermission permission)
	{
		if (PermissionRequestCallback != null)
		{
			PermissionRequestCallback(false);
		}
	}
}
