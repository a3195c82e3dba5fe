/// <summary>
/// Holds one user's id, platform id, display name and picture URL as plain get/set properties.
/// Clear resets the ids to null and the name and URL to empty strings, which are the same values a
/// new instance starts with.
/// </summary>
public class UserProfileClass
{
	private string _uid = null;
	private string _platformId = null;
	private string _name = string.Empty;
	private string _pictureUrl = string.Empty;
	
	public UserProfileClass()
	{
	}

	public string Uid
	{
		get { return(_uid); }
		set { _uid = value; }
	}
	
	public string PlatformId
	{
		get { return(_platformId); }
		set { _platformId = value; }
	}
	
	public string Name
	{
		get { return(_name); }
		set { _name = value; }
	}
	
	public string PictureUrl
	{
		get { return(_pictureUrl); }
		set { _pictureUrl = value; }
	}
	
	public void Clear()
	{
		_uid = null;
		_platformId = null;
		_name = string.Empty;
		_pictureUrl = string.Empty;
	}
}
