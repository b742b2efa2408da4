// Stand-in for the EZ GUI state toggle: a control showing one of its states, stepping to the next when touched.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	public enum StateNames
	{
		state1,
		state2,
		state3,
		state4
	}

	public int defaultState;

	// Every toggle the player touches in this game is an on/off pair; the others only get SetState.
	const int touchedStateCount = 2;

	int state;

	public int StateNum
	{
		get { return state; }
	}

	void Awake()
	{
		state = defaultState;
	}

	public void SetState(int s)
	{
		state = s;
	}

	internal override void OnInput(POINTER_INFO.INPUT_EVENT evt)
	{
		if (evt == whenToInvoke)
		{
			state = (state + 1) % touchedStateCount;
			InvokeMethod();
		}
	}
}
