// seedable pseudo-random numbers (Park-Miller): the same seed always gives the same sequence
public class RandomClass
{
	private const uint MODULUS = 2147483647;
	private const uint MULTIPLIER = 16807;

	private uint _state = 1;

	public void SetSeed(uint inSeed)
	{
		_state = inSeed % MODULUS;
		if (_state == 0)
		{
			_state = 1;
		}
	}

	// from 1 to 2147483646
	public int GetInteger()
	{
		_state = (uint)((ulong)_state * MULTIPLIER % MODULUS);
		return (int)_state;
	}

	// from 0 up to, not including, 1
	public float GetFloat()
	{
		float value = (float)((GetInteger() - 1) / (double)(MODULUS - 1));
		return value < 1f ? value : 0.99999994f;
	}

	public float GetFloatRange(float inMin, float inMax)
	{
		return inMin + (inMax - inMin) * GetFloat();
	}

	// from inMin to inMax, both included
	public int GetIntegerRange(int inMin, int inMax)
	{
		if (inMax <= inMin)
		{
			return inMin;
		}
		int value = inMin + (int)(GetFloat() * (inMax - inMin + 1));
		return value > inMax ? inMax : value;
	}
}
