/// <summary>
/// Base of an event type T (class T : SMEventTemplate&lt;T&gt;). It keeps T's pool id, which
/// StateMachine.RegisterEvent reads through the public static Event_ID, and T supplies the public
/// static CreateEvent that fills the pool.
/// </summary>
public class SMEventTemplate<T> : SMEvent
{
	protected static int mEventID = -1;

	public SMEventTemplate() : base()
	{
	}

	public static int Event_ID()
	{
		return mEventID;
	}

	public static void RegisterEvent()
	{
		if (mEventID == -1)
		{
			mEventID = StateMachine.RegisterEvent(typeof(T));
		}
	}

	public override int EventID()
	{
		return mEventID;
	}
}
