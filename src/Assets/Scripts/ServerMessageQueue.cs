/*
 * Queues outgoing server requests in order and stamps each with a rising sequence number in its
 * checkSeq variable. The head counter tracks how many messages have been removed, and the tail
 * counter is the number the next queued message will get. The reset methods bring the two counters
 * back in line, either by dropping all pending messages or by renumbering them from a new starting
 * value. ServerResponseEventArgs pairs an event name with the returned variables.
 */
using System.Collections.Generic;

/// <summary>
/// Holds, unchanged, what is needed to send one request; only the checkSeq inside ScriptVars is
/// later rewritten by the queue.
/// </summary>
public class QueuedServerMessageClass
{
    private URLVariables _scriptVars;
    private string _corePhpName;
    private string _coreEventName;
    private string _appendKeyStr;
    private string _rootUrl;
    private bool _priority;

    public QueuedServerMessageClass
    (
        URLVariables inScriptVars,
        string inCorePhpName,
        string inCoreEventName,
        string inAppendKeyStr = null,
        string inRootUrl = null,
        bool inPriority = false
    )
    {
        _scriptVars = inScriptVars;
        _corePhpName = inCorePhpName;
        _coreEventName = inCoreEventName;
        _appendKeyStr = inAppendKeyStr;
        _rootUrl = inRootUrl;
        _priority = inPriority;
    }

    public URLVariables ScriptVars
    {
        get { return _scriptVars; }
    }

    public string CorePhpName
    {
        get { return _corePhpName; }
    }

    public string CoreEventName
    {
        get { return _coreEventName; }
    }

    public string AppendKeyStr
    {
        get { return _appendKeyStr; }
    }

    public string RootUrl
    {
        get { return _rootUrl; }
    }

    public bool Priority
    {
        get { return _priority; }
    }
}

public class ServerMessageQueueClass
{
    private List<QueuedServerMessageClass> _messageQueue;
    private string _debugName;

    private uint _headSequenceId;
    private uint _nextTailSequenceId;

    public ServerMessageQueueClass()
    {
        _messageQueue = new List<QueuedServerMessageClass>();
        _debugName = string.Empty;
        _headSequenceId = 0;
        _nextTailSequenceId = 0;
    }

    public void QueueMessage(QueuedServerMessageClass inMessage)
    {
        // This changes the caller's variables object. For example, the first three messages on a
        // new queue get 0, 1 and 2, leaving the tail at 3.
        inMessage.ScriptVars.checkSeq = _nextTailSequenceId;
        _nextTailSequenceId++;

        _messageQueue.Add(inMessage);
    }

    public void RemoveFirstQueuedMessage()
    {
        // The head advances even when the list is already empty, so the two counters can drift
        // apart.
        _headSequenceId++;

        // Queue should never be empty:
        if (_messageQueue.Count > 0)
        {
            _messageQueue.RemoveAt(0);
        }
    }

    public void ResetMessageQueue()
    {
        _messageQueue.Clear();
        // After clearing, the next message reuses the head number. For example, with head 1 and
        // tail 3, it gets 1.
        _nextTailSequenceId = _headSequenceId;
    }

    public void ResetSequenceId(uint newSequenceId)
    {
        _headSequenceId = newSequenceId;
        // Messages are renumbered in order from the new base. For example, base 10 with three
        // messages gives 10, 11 and 12, and the tail becomes 13. uint addition wraps on overflow.
        for (uint i = 0; i < _messageQueue.Count; ++i)
        {
            QueuedServerMessageClass vars = _messageQueue[(int) i];
            if (vars != null)
            {
                vars.ScriptVars.checkSeq = newSequenceId + i;
            }
        }
        _nextTailSequenceId = newSequenceId + (uint) _messageQueue.Count;
    }

    public bool HaveMessageOfType(string inPhpName)
    {
        for (int i = 0; i < _messageQueue.Count; ++i)
        {
            QueuedServerMessageClass queuedMessage = _messageQueue[i];
            if (queuedMessage != null && queuedMessage.CorePhpName == inPhpName)
            {
                return true;
            }
        }
        return false;
    }
    #region Accessors

    /// <summary>
    /// This returns the live list, so changes made through it skip the sequence bookkeeping.
    /// </summary>
    public List<QueuedServerMessageClass> Messages
    {
        get { return _messageQueue; }
    }

    public QueuedServerMessageClass FirstQueuedMessage
    {
        get { return _messageQueue.Count > 0 ? _messageQueue[0] : null; }
    }

    public bool IsEmpty
    {
        get { return _messageQueue.Count == 0; }
    }

    public int QueuedMessagesCount
    {
        get { return _messageQueue.Count; }
    }
    #endregion

    public uint SequenceId
    {
        get { return _headSequenceId; }
    }

    public string DebugName
    {
        set { _debugName = value; }
    }

    public string DebugString
    {
        get
        {
            string outString = _debugName + " queued:";
            for (int i = 0; i < _messageQueue.Count; i++)
            {
                if (i > 0)
                {
                    outString += ",";
                }
                outString += _messageQueue[i].CoreEventName;
            }
            return outString;
        }
    }
}

public class ServerResponseEventArgs : System.EventArgs
{
    public string eventName;
    public URLVariables data;
    public ServerResponseEventArgs(string inEventName, URLVariables inData)
    {
        eventName = inEventName;
        data = inData;
    }
}
