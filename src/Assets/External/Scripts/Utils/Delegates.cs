/// <summary>
/// Signatures for a handler of error messages and a handler of flagged text output.
/// </summary>
public delegate void HandleErrorDelegate(string inMessage, bool inSilent);

public delegate void OutputAppendTextDelegate(string inText, uint inFlags);
