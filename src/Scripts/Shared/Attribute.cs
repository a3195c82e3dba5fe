// a koi ability (speed, agility, intelligence): points from Base, raised up to Cap; stored as "base^cap^value"
public class Attribute
{
	private int _base;
	private int _cap;
	private int _value;
	private readonly int _maxCap;

	public Attribute(int inBase, int inCap, int inValue)
	{
		_base = inBase;
		_cap = inCap;
		_value = inValue;
		// Keeps the cap from construction as the ceiling for random caps, because
		// InitialiseFromString overwrites _cap.
		_maxCap = inCap;
	}

	public int Base { get { return _base; } }
	public int Cap { get { return _cap; } }
	public int Value { get { return _value; } set { _value = value; } }

	public string toData()
	{
		return _base + "^" + _cap + "^" + _value;
	}

	public void InitialiseFromString(string inData)
	{
		string[] parts = (inData ?? string.Empty).Split('^');
		// With fewer than three parts nothing changes; a part that fails to parse sets its field
		// to 0.
		if (parts.Length >= 3)
		{
			int.TryParse(parts[0], out _base);
			int.TryParse(parts[1], out _cap);
			int.TryParse(parts[2], out _value);
		}
	}

	// a new koi: a random cap between its base and the attribute's maximum, no points spent
	public void InitialiseFromRandom(RandomClass inRandom)
	{
		int low = _base < 1 ? 1 : _base;
		// UnityEngine.Random.Range excludes its int upper bound, so the +1 lets _maxCap be drawn.
		_cap = inRandom != null ? inRandom.GetIntegerRange(low, _maxCap) : UnityEngine.Random.Range(low, _maxCap + 1);
		_value = _base;
	}

	// the game value between inMin and inMax for the points spent, out of MAX_ATTRIBUTE
	public float GetGameValue(float inMin, float inMax)
	{
		return inMin + (inMax - inMin) * _value / (float)Settings.MAX_ATTRIBUTE;
	}
}
