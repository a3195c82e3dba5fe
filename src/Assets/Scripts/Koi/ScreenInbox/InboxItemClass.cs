/// <summary>
/// Parses one inbox entry, splitting it into at most three fields so the genetics text keeps any
/// '^' of its own, and missing fields become empty strings. The genetics object is built on first
/// read and then cached. ToString returns the raw text that InboxClass matches on, and
/// PendingResponse is plain state kept for the caller.
/// </summary>
public class InboxItemClass
{
	public const char FIELD_SEPARATOR = '^';

	private readonly string _data;
	private readonly string _senderUid;
	private readonly string _senderFbid;
	private readonly string _geneticsData;
	private GeneticsClass _genetics;
	private bool _pendingResponse;

	// senderUid^senderFbid^genetics (the genetics string keeps its own '^' separators)
	public InboxItemClass(string inData)
	{
		_data = inData;
		string[] fields = inData.Split(new char[] { FIELD_SEPARATOR }, 3);
		_senderUid = fields[0];
		_senderFbid = (fields.Length > 1) ? fields[1] : string.Empty;
		_geneticsData = (fields.Length > 2) ? fields[2] : string.Empty;
	}

	public string SenderUid
	{
		get { return _senderUid; }
	}

	public string SenderFbid
	{
		get { return _senderFbid; }
	}

	public GeneticsClass Genetics
	{
		get
		{
			if (_genetics == null)
			{
				_genetics = GeneticsClass.MakeFromString(_geneticsData);
			}
			return _genetics;
		}
	}

	public bool PendingResponse
	{
		get { return _pendingResponse; }
		set { _pendingResponse = value; }
	}

	public override string ToString()
	{
		return _data;
	}
}
