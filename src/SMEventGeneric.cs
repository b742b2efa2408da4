/*
 * A generic state-machine event: CreateEvent builds an instance between SMEvent.UnLock_New and
 * Lock_New, and registers the type's event id on first creation.
 */
using UnityEngine;

public class SMEventGeneric : SMEventTemplate<SMEventGeneric>
{
	public SMEventGeneric() : base()
	{
	}

	public static SMEventGeneric CreateEvent()
	{
		SMEvent.UnLock_New();
		SMEventGeneric lEvent = new SMEventGeneric();
		SMEvent.Lock_New();

		if (mEventID == -1)
		{
			mEventID = StateMachine.RegisterEvent(typeof(SMEventGeneric));
		}
		return lEvent;
	}

}
