/// <summary>
/// Receiver of state-machine events, registered by name with StateMachine.RegisterEventDelegate.
/// Returning true from OnBroadcaseEvent stops the event reaching the delegates after this one.
/// </summary>
public interface ISMEventDelegate
{
	// An event posted to this delegate by name, with no event name set.
	bool OnPost(SMEvent ev);

	// A named event posted to this delegate by name.
	bool OnPostedEvent(SMEvent ev);

	// An event sent with no receiver.
	bool OnBroadcaseEvent(SMEvent ev);
}
