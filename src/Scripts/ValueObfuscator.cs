/*
 * Holds one int in one of five fields picked at random, along with a checksum and a modulus
 * derived from it. A change to the chosen field that bypasses SetValue and ForceVallidate makes
 * CheckVallidationIsAcurate return false. AddOrRemoveValue and SetNewValue check first and refuse
 * to change a value that already fails. ForceSetNewValue and ResetValueToLowestFromCheckSum
 * rewrite the checksum without checking. SaveObfiscator and LoadObfiscatorValuesFromFile keep the
 * value, checksum and modulus in PlayerPrefs.
 */
using System;
using UnityEngine;

public class ValueObfuscator
{
	private int _coreVariable0;
	private int _coreVariable1;
	private int _coreVariable2;
	private int _coreVariable3;
	private int _coreVariable4;
	private int _valueCheckSum;
	private int _modulus;
	/// <summary>
	/// Only the field at this index is read or written by GetValue and SetValue; the other four
	/// never affect the result.
	/// </summary>
	private int _variableChoice;//The variable that holds the core of our value 0,1,2,3 or 4

	public ValueObfuscator()
	{
		// The int overload of Random.Range excludes its upper bound, so the slot is 0 to 4.
		_variableChoice = UnityEngine.Random.Range(0, 5);
		ForceVallidate();
	}

	public void ForceSetNewValue(UnityEngine.Random Rnd, int Value)
	{
		SetValue(Value);

		ForceVallidate();
	}

	public void SaveObfiscator()
	{
		int Value = GetValue();
		PlayerPrefs.SetInt("v1", Value);
		PlayerPrefs.SetInt("cs", _valueCheckSum);
		PlayerPrefs.SetInt("md", _modulus);
	}

	public bool LoadObfiscatorValuesFromFile(UnityEngine.Random Rnd)
	{
		// A new slot is picked on each load, so the value can land in a different field than
		// before, and every other field gets a random number from 0 to 9999.
		_variableChoice = UnityEngine.Random.Range(0, 5);
		int Value = 0;
		Value = PlayerPrefs.GetInt("v1");//Assign our loaded Value
		_valueCheckSum = PlayerPrefs.GetInt("cs");
		_modulus = PlayerPrefs.GetInt("md");

		for (int X = 0; X < 5; X++)
		{
			if (X == _variableChoice)
			{
				switch (_variableChoice)
				{
					case 0:
						_coreVariable0 = Value;
						break;
					case 1:
						_coreVariable1 = Value;
						break;
					case 2:
						_coreVariable2 = Value;
						break;
					case 3:
						_coreVariable3 = Value;
						break;
					case 4:
						_coreVariable4 = Value;
						break;
				}
			}
			else
			{
				switch (X)
				{
					case 0:
						_coreVariable0 = UnityEngine.Random.Range(0, 10000);
						break;
					case 1:
						_coreVariable1 = UnityEngine.Random.Range(0, 10000);
						break;
					case 2:
						_coreVariable2 = UnityEngine.Random.Range(0, 10000);
						break;
					case 3:
						_coreVariable3 = UnityEngine.Random.Range(0, 10000);
						break;
					case 4:
						_coreVariable4 = UnityEngine.Random.Range(0, 10000);
						break;
				}
			}
		}
		// A loaded checksum or modulus that does not match the loaded value returns false, but the
		// loaded fields stay set either way.
		return CheckVallidationIsAcurate();
	}

	public bool AddOrRemoveValue(int ValueToAdd)
	{
		if (CheckVallidationIsAcurate())
		{
			int CurrValue = GetValue();
			CurrValue += ValueToAdd;
			SetValue(CurrValue);
			ForceVallidate();
			return true;
		}

		return false;
	}

	public bool SetNewValue(int NewValue)
	{
		if (CheckVallidationIsAcurate())
		{
			SetValue(NewValue);

			ForceVallidate();

			return true;
		}

		return false;
	}

	public int GetUnvallidatedValue()
	{
		return GetValue();
	}

	public int GetvallidateValue(ref bool VallidationSucceeded)
	{
		if (CheckVallidationIsAcurate())
		{
			VallidationSucceeded = true;
			return GetValue();
		}

		VallidationSucceeded = false;
		return 0;
	}

	private void ForceVallidate()
	{
		int Value = GetValue();
		// Example: Value 5 gives checksum ((6*3)-1)*2 = 34 and modulus 5 % 3 = 2.
		_valueCheckSum = ((((Value + 1) * 3) - 1) * 2);
		_modulus = Value % 3;
	}

	private int GetCheckSumToValue(ref int ExpectedModulus)
	{
		//Value is derived using the following checksum calc ( ((Value+1) *3) -1) * 2)
		// Therefore the reverse Value checksum calculation would be ((Value / 2 +1) / 3) -1
		int Result = (((_valueCheckSum / 2 + 1) / 3) - 1);
		// The expected modulus comes from the value decoded from the checksum, not from _modulus.
		// So a matching value and checksum still fail when _modulus alone was changed. For
		// checksum 34 the decode is 34/2 = 17, +1 = 18, /3 = 6, -1 = 5.
		ExpectedModulus = Result % 3;//ExpectedModulus

		return Result;
	}

	public bool CheckVallidationIsAcurate()
	{
		int Value = GetValue();
		int ExpectedModulus = 0;
		int ExpectedValue = GetCheckSumToValue(ref ExpectedModulus);

		if ((ExpectedValue != Value) || (ExpectedModulus != _modulus))
			return false;

		return true;
	}

	public void ResetValueToLowestFromCheckSum()
	{
		int Value = GetValue();
		int ExpectedModulus = 0;
		int ExpectedValue = GetCheckSumToValue(ref ExpectedModulus);
		// Keeps the smaller of the stored value and the checksum's value, then recomputes the
		// checksum for it. For example, stored 50 with checksum 34 resets to 5.
		int Lowest = Value < ExpectedValue ? Value : ExpectedValue;
		_modulus = ExpectedModulus;
		SetValue(Lowest);
		ForceVallidate();
	}

	private void SetValue(int NewValue)
	{
		switch (_variableChoice)
		{
			case 0:
				_coreVariable0 = NewValue;
				break;

			case 1:
				_coreVariable1 = NewValue;
				break;

			case 2:
				_coreVariable2 = NewValue;
				break;

			case 3:
				_coreVariable3 = NewValue;
				break;

			case 4:
				_coreVariable4 = NewValue;
				break;
		}
	}

	private int GetValue()
	{
		int IntValue = 0;

		switch (_variableChoice)
		{
			case 0:
				IntValue = _coreVariable0;
				break;

			case 1:
				IntValue = _coreVariable1;
				break;

			case 2:
				IntValue = _coreVariable2;
				break;

			case 3:
				IntValue = _coreVariable3;
				break;

			case 4:
				IntValue = _coreVariable4;
				break;
		}
		return IntValue;
	}
}
