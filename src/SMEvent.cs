/// <summary>
/// An event travelling through StateMachine. Events are pooled: each type's factory unlocks
/// construction around its own `new`, and StateMachine hands used events back to their pool
/// after calling Reset.
/// </summary>
public class SMEvent
{
	private static bool mNewLocked = true;

	private string mEventName = null;
	private object mEventData = null;
	private string mEventReciever = null;

	public SMEvent()
	{
		if (mNewLocked)
		{
			throw new System.InvalidOperationException("SMEvent: events are made by their CreateEvent factory, through StateMachine.CreateEvent");
		}
	}

	public static void UnLock_New()
	{
		mNewLocked = false;
	}

	public static void Lock_New()
	{
		mNewLocked = true;
	}

	// The index of this event type's pool in StateMachine; -1 until the type is registered.
	public virtual int EventID()
	{
		return -1;
	}

	public string EventName()
	{
		return mEventName;
	}

	public void SetEventName(string name)
	{
		mEventName = name;
	}

	public object EventData()
	{
		return mEventData;
	}

	public void SetEventData(object data)
	{
		mEventData = data;
	}

	// null means the event is broadcast.
	public string EventReciever()
	{
		return mEventReciever;
	}

	public void SetEventReciever(string reciever)
	{
		mEventReciever = reciever;
	}

	public void Reset()
	{
		mEventName = null;
		mEventData = null;
		mEventReciever = null;
	}
}
