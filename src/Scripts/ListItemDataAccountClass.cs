/*
 * Account data parsed from four '^'-separated fields: uid, dragon points, premium currency and
 * seconds since last played. Any other field count leaves an empty uid, null counts and 0 seconds.
 */
using UnityEngine;

public class ListItemDataAccountClass : ListItemDataBaseClass {
	private string _uid = string.Empty;
	private string _dragonPoints;
	private string _premiumCurrency;
	private int _lastPlayedFromNowInSeconds;

    public ListItemDataAccountClass(string inData) {
		string[] splitData = inData.Split('^');
		if(splitData.Length == 4) {
			_uid = splitData[0];
			_dragonPoints = splitData[1];
			_premiumCurrency = splitData[2];
			// A non-numeric last field falls back to 1 second.
			if(!int.TryParse(splitData[3], out _lastPlayedFromNowInSeconds)) {
				_lastPlayedFromNowInSeconds = 1;
			}
		}
	}

	#region Get Set
	public string DragonPoints{
		get { return _dragonPoints; }
	}

	public string PremiumCurrency{
		get { return _premiumCurrency;}
	}

	public int LastPlayedFromNowInSeconds{
		get { return _lastPlayedFromNowInSeconds; }
	}

	public string Uid{
		get { return _uid; }
	}
	#endregion
}
