// Stands in for the NativeShare plugin (the device's share sheet): a machine without one, so each share is only
// kept in NativeShare.Shares.
using System.Collections.Generic;

public static class NativeShare
{
	public class ShareRequest
	{
		public string Body;
		public string FilePath;
		public string Url;
		public string Subject;
	}

	public static List<ShareRequest> Shares = new List<ShareRequest>();

	public static ShareRequest LastShare
	{
		get { return Shares.Count > 0 ? Shares[Shares.Count - 1] : null; }
	}

	public static void Share(string body, string filePath, string url, string subject)
	{
		Shares.Add(new ShareRequest { Body = body, FilePath = filePath, Url = url, Subject = subject });
	}
}
