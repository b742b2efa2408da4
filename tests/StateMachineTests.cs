using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The state machine's own rules, driven as the game drives it: StateMachine.MainInstance() starts
// it, and its SMSystemUpdate component runs it once every engine frame.
public class StateMachineTests
{
	// Writes its lifecycle callbacks to a shared log, noting where the loading screen is on entry
	// and exit; it reports work for the given number of polls while loading and while unloading.
	class LoggingState : SMBaseState
	{
		string mName;
		List<string> mLog;
		int mLoadPolls;
		int mUnloadPolls;
		StateMachine.SMLoadAnimation mIn;
		StateMachine.SMLoadAnimation mOut;

		public LoggingState(string name, List<string> log, int loadPolls, int unloadPolls, StateMachine.SMLoadAnimation animIn, StateMachine.SMLoadAnimation animOut)
		{
			mName = name;
			mLog = log;
			mLoadPolls = loadPolls;
			mUnloadPolls = unloadPolls;
			mIn = animIn;
			mOut = animOut;
		}

		void Log(string what)
		{
			mLog.Add(mName + "." + what);
		}

		string Screen()
		{
			if (!LoadingScreen.IsLoadingScreenUp())
			{
				return " (screen gone)";
			}
			return LoadingScreen.IsInLoadingSequence() ? " (screen full)" : " (screen up)";
		}

		public override void OnEnter() { Log("OnEnter" + Screen()); }
		public override void OnExit() { Log("OnExit" + Screen()); }
		public override void OnUpdate() { Log("OnUpdate"); }
		public override void OnLoadingBegin() { Log("OnLoadingBegin"); }
		public override void OnLoadingEnd() { Log("OnLoadingEnd"); }
		public override void OnUnloadingBegin() { Log("OnUnloadingBegin"); }
		public override void OnUnloadingEnd() { Log("OnUnloadingEnd"); }
		public override void LoadingScreenRemoved() { Log("LoadingScreenRemoved"); }

		public override bool OnLoadingState()
		{
			Log("OnLoadingState");
			return mLoadPolls-- > 0;
		}

		public override bool OnUnloadingState()
		{
			Log("OnUnloadingState");
			return mUnloadPolls-- > 0;
		}

		public override StateMachine.SMLoadAnimation EnterLoadingScreenWithAnimation() { return mIn; }
		public override StateMachine.SMLoadAnimation ExitLoadingScreenWithAnimation() { return mOut; }
	}

	class LoggingDelegate : ISMEventDelegate
	{
		string mName;
		List<string> mLog;
		public bool stopBroadcasts = false;

		public LoggingDelegate(string name, List<string> log)
		{
			mName = name;
			mLog = log;
		}

		void Log(string how, SMEvent ev)
		{
			mLog.Add(mName + "." + how + " " + ev.EventName() + " " + ev.EventData());
		}

		bool ISMEventDelegate.OnPost(SMEvent ev) { Log("OnPost", ev); return false; }
		bool ISMEventDelegate.OnPostedEvent(SMEvent ev) { Log("OnPostedEvent", ev); return false; }
		bool ISMEventDelegate.OnBroadcaseEvent(SMEvent ev) { Log("OnBroadcaseEvent", ev); return stopBroadcasts; }
	}

	const StateMachine.SMLoadAnimation NONE = StateMachine.SMLoadAnimation.NONE;

	// A fresh engine and a fresh machine. The machine and its event ids are process-wide statics,
	// as in the game, so they are cleared first. The machine starts in INIT; it is switched at once
	// to an idle state, which logs to idleLog, so INIT's own work never runs.
	static StateMachine StartMachine(List<string> idleLog)
	{
		EngineHost.Reset();
		string persistent = Path.Combine(Path.GetTempPath(), "brisk-statemachine-tests");
		Directory.CreateDirectory(persistent);
		EngineHost.SetPaths(AppContext.BaseDirectory, persistent);
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.tag = "MainCamera";

		TestSetup.ResetGame();
		StateMachine sm = StateMachine.MainInstance();

		sm.AddState(new LoggingState("Idle", idleLog, 0, 0, NONE, NONE), "IDLE");
		sm.SwitchState("IDLE");
		EngineHost.RunFrames(3);
		idleLog.Clear();
		return sm;
	}

	[Fact]
	public void SwitchUnloadsThenLoadsOnePollAFrameWithTheLoadingScreenAroundIt()
	{
		List<string> log = new List<string>();
		StateMachine sm = StartMachine(log);

		// No animation: the old state leaves at once, the new one is entered before the screen closes.
		// (The state being left picks how the screen comes in, the state just loaded how it goes.)
		sm.AddState(new LoggingState("A", log, 1, 2, StateMachine.SMLoadAnimation.FADE_IN, NONE), "A");
		sm.SwitchState("A");
		Assert.True(LoadingScreen.IsLoadingScreenUp());
		EngineHost.RunFrames(5);
		Assert.Equal(new string[] {
			"Idle.OnExit (screen up)", "Idle.OnUnloadingBegin",
			"Idle.OnUnloadingState", "Idle.OnUnloadingEnd", "A.OnLoadingBegin",
			"A.OnLoadingState",
			"A.OnLoadingState", "A.OnLoadingEnd", "A.OnEnter (screen up)", "A.LoadingScreenRemoved",
			"A.OnUpdate", "A.OnUpdate" }, log);
		Assert.False(LoadingScreen.IsLoadingScreenUp());

		// Fade in, fade out: the old state is left only once the screen covers everything, and the
		// new one is entered only once the screen has gone.
		log.Clear();
		sm.AddState(new LoggingState("B", log, 0, 0, NONE, StateMachine.SMLoadAnimation.FADE_OUT), "B");
		sm.SwitchState("B");
		EngineHost.RunFrames(90);
		log.RemoveAll(delegate(string s) { return s == "B.OnUpdate"; });
		Assert.Equal(new string[] {
			"A.OnExit (screen full)", "A.OnUnloadingBegin",
			"A.OnUnloadingState", "A.OnUnloadingState", "A.OnUnloadingState", "A.OnUnloadingEnd", "B.OnLoadingBegin",
			"B.OnLoadingState", "B.OnLoadingEnd",
			"B.OnEnter (screen gone)", "B.LoadingScreenRemoved" }, log);
	}

	[Fact]
	public void EventsReachTheNamedReceiverOrEveryDelegateOnTheNextFrame()
	{
		List<string> log = new List<string>();
		StateMachine sm = StartMachine(new List<string>());
		LoggingDelegate first = new LoggingDelegate("First", log);
		sm.RegisterEventDelegate("First", first, new string[] { "cut" });
		sm.RegisterEventDelegate("Second", new LoggingDelegate("Second", log));

		// To a receiver: only that delegate, whatever the case of its name, and not before the frame.
		sm.PostEvent(sm.CreateEvent("Tutorial_Trigger", 7), "SECOND");
		Assert.Empty(log);
		EngineHost.RunFrames(1);
		Assert.Equal(new string[] { "Second.OnPostedEvent tutorial_trigger 7" }, log);

		// With no receiver: every delegate in the order they registered, whichever names they listed.
		log.Clear();
		sm.PostEvent(sm.CreateEvent("boss_hit", "x"));
		sm.BroadcastEvent("cut");
		EngineHost.RunFrames(1);
		Assert.Equal(new string[] {
			"First.OnBroadcaseEvent boss_hit x", "Second.OnBroadcaseEvent boss_hit x",
			"First.OnBroadcaseEvent cut ", "Second.OnBroadcaseEvent cut " }, log);

		// A delegate that answers true keeps the event from the ones after it.
		log.Clear();
		first.stopBroadcasts = true;
		sm.PostEvent(sm.CreateEvent("cut", null));
		EngineHost.RunFrames(1);
		Assert.Equal(new string[] { "First.OnBroadcaseEvent cut " }, log);
	}

	[Fact]
	public void DeliveredEventsAreClearedAndHandedOutAgain()
	{
		List<string> log = new List<string>();
		StateMachine sm = StartMachine(new List<string>());
		sm.RegisterEventDelegate("Tutorial", new LoggingDelegate("Tutorial", log));

		SMEvent first = sm.CreateEvent("one", 1);
		SMEvent second = sm.CreateEvent("two", 2);
		Assert.NotSame(first, second);
		sm.PostEvent(first, "Tutorial");
		sm.PostEvent(second, "Tutorial");
		EngineHost.RunFrames(1);
		Assert.Equal(new string[] { "Tutorial.OnPostedEvent one 1", "Tutorial.OnPostedEvent two 2" }, log);
		Assert.Null(first.EventName());
		Assert.Null(first.EventData());
		Assert.Null(first.EventReciever());

		// The pool hands back the oldest returned event first, filled in anew.
		SMEvent again = sm.CreateEvent("three", 3);
		Assert.Same(first, again);
		Assert.Equal("three", again.EventName());
		Assert.Same(second, sm.CreateEvent("four", 4));
		Assert.NotSame(first, sm.CreateEvent("five", 5));

		// Events are made only through their pool.
		Assert.Throws<InvalidOperationException>(delegate { new SMEventGeneric(); });
	}

	[Fact]
	public void TheFirstStateIsEnteredOnceItHasLoaded()
	{
		List<string> log = new List<string>();
		StartMachine(new List<string>());

		// A machine with no state yet, switched as InitGameMachine switches to INIT.
		StateMachine sm = new StateMachine();
		sm.AddState(new LoggingState("A", log, 1, 0, NONE, NONE), "A");
		sm.SwitchState("A");
		sm.Update();
		sm.Update();
		sm.Update();
		Assert.Equal(new string[] {
			"A.OnLoadingBegin", "A.OnLoadingState",
			"A.OnLoadingState", "A.OnLoadingEnd", "A.OnEnter (screen up)", "A.LoadingScreenRemoved",
			"A.OnUpdate" }, log);
	}

	// Posts "two" to Second when it gets "one".
	class PostingDelegate : ISMEventDelegate
	{
		bool ISMEventDelegate.OnPost(SMEvent ev) { return false; }
		bool ISMEventDelegate.OnPostedEvent(SMEvent ev) { return false; }

		bool ISMEventDelegate.OnBroadcaseEvent(SMEvent ev)
		{
			if (ev.EventName() == "one")
			{
				StateMachine sm = StateMachine.MainInstance();
				sm.PostEvent(sm.CreateEvent("two", 2), "Second");
			}
			return false;
		}
	}

	[Fact]
	public void AnEventPostedWhileEventsAreDeliveredStillArrives()
	{
		List<string> log = new List<string>();
		StateMachine sm = StartMachine(new List<string>());
		sm.RegisterEventDelegate("First", new PostingDelegate());
		sm.RegisterEventDelegate("Second", new LoggingDelegate("Second", log));

		sm.PostEvent(sm.CreateEvent("one", 1));
		EngineHost.RunFrames(2);
		Assert.Equal(new string[] { "Second.OnBroadcaseEvent one 1", "Second.OnPostedEvent two 2" }, log);
	}
}
