/*
 * Shows one-time tutorial pop-ups when "tutorial_trigger" events arrive from the state machine,
 * and remembers across sessions which triggers have fired. HandleTrigger range-checks each
 * trigger, records it once in TriggersMet and queues its message if it has one. Update then shows
 * queued messages one at a time in the shared generic panel and keeps the game paused until
 * TutorialWindowClosed or BackOutOfPanel resumes it. A chain of TutorialState steps moves forward
 * once a step's message has been shown, the panel is free and the next step's trigger conditions
 * hold. Progress is saved after each shown message and loaded when the singleton is first created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MTools;

public class TutorialManager : ISMEventDelegate
{
	/// <summary>
	/// The values double as indexes into TriggerMessages and as the ints stored in TriggersMet and
	/// the save file, so reordering them changes what saved data means; eNumTriggers is the count,
	/// not a trigger.
	/// </summary>
	public enum TutorialTriggerIDs
	{
		eStartSurvivalMode=0,
		eStartTimedMode,
		eCutCombo,
		eGaugeFull,
		eNumTriggers,
	}

	
	#region IStateMachineEventDelegate implementation
	
	/// <summary>
	/// All three delegate callbacks go to OnEvent, so a trigger is handled the same way whether it
	/// was posted or broadcast.
	/// </summary>
	bool
	ISMEventDelegate.OnPost( SMEvent ev )
	{
		return OnEvent(ev);
	}
	
	bool ISMEventDelegate.OnPostedEvent( SMEvent ev )
	{
		return OnEvent(ev);
	}
	
	bool ISMEventDelegate.OnBroadcaseEvent( SMEvent ev )
	{
		return OnEvent(ev);
	}
	
	#endregion

	/// <summary>
	/// Set when any tutorial panel is brought in, and cleared only by TutorialWindowClosed or
	/// BackOutOfPanel.
	/// </summary>
	public static bool IsOpen = false;
	
	/// <summary>
	/// Holds the IDs of fired triggers as ints, in firing order; SaveTutorial writes them out in
	/// this order.
	/// </summary>
	private List<int> TriggersMet;
	
	/// <summary>
	/// Holds one message per trigger ID, or null when the trigger has no pop-up; only the two
	/// start-mode triggers get text, so cut-combo and gauge-full are recorded without showing
	/// anything.
	/// </summary>
	private string[] TriggerMessages;
	
	//Trigger messages that are pending
	private Queue<string> TriggerMessagesToProcess;

	private static TutorialManager instance = null;
	
	private static readonly object padlock = new object();
	
	/// <summary>
	/// Stays true from when a panel is shown until it is closed; while it is set and the panel is
	/// busy, Update pauses the game again if it was resumed.
	/// </summary>
	private static bool processingTrigger = false;
	
	private TutorialManager()
	{
		StateMachine.MainInstance().RegisterEventDelegate( "Tutorial",
			this, new string[] { "tutorial_trigger" });
		TriggersMet = new List<int>();
		TriggerMessagesToProcess = new Queue<string>();
		TriggerMessages = new string[(int)TutorialTriggerIDs.eNumTriggers];
		for (int i=0; i < (int)TutorialTriggerIDs.eNumTriggers; i++)
		{
			TriggerMessages[i] = null;
		}
		TriggerMessages[(int)TutorialTriggerIDs.eStartSurvivalMode] = "Stay alive as long as you can by destroying your enemies before they fall off the screen. But don't kill your friends! They'll be glowing.";
		TriggerMessages[(int)TutorialTriggerIDs.eStartTimedMode] = "Destroy as many enemies as you can in 60 seconds. But watch out for your friends! They'll be glowing.";

		curState = null;
		states = new TutorialState[ 0 ];
		processingTrigger = false;
		// Runs last because it clears and refills TriggersMet, which must already be constructed.
		LoadTutorial();
	}
	
	/// <summary>
	/// One step of a chained tutorial: it shows its own message once, then makes nextStateID
	/// current when that step's trigger conditions hold.
	/// </summary>
	private class TutorialState
	{
		int nextStateID;
		string stateMessage;
		bool messageShown;
		TutorialTriggerIDs[] orTriggers;
		TutorialTriggerIDs[] andTriggers;
		
		public TutorialState( int inStateID, int inNextStateID, string inStateMessage, TutorialTriggerIDs[] inOrTriggers, TutorialTriggerIDs[] inAndTriggers )
		{
			nextStateID = inNextStateID;
			stateMessage = inStateMessage;
			messageShown = false;
			orTriggers = inOrTriggers;
			andTriggers = inAndTriggers;
		}
		
		public bool MessageShown
		{ 
		  get {  return messageShown; }
		}
		
		/// <summary>
		/// Called each frame from TutorialManager.Update while this step is current; the first call
		/// shows the message, pauses and saves, and later calls wait for a free panel before
		/// checking the next step.
		/// </summary>
		public void Update()
		{
			if ( messageShown && GenericSystem.Instance != null && GenericSystem.Instance.IsGenericPanelInUse() == false )
			{
				if ( IsNextStateUnlocked() )
				{
					TutorialManager.Instance.ChangeState( nextStateID );
				}
			}
			else if ( messageShown == false )
			{
				GenericSystem.Instance.BringInGenericPanel( true, "Tutorial", string.Empty, 
					"Ok", string.Empty, stateMessage, string.Empty, string.Empty, 
					new GenericPanel.PanelInputDelegate( TutorialWindowClosed), (string.Empty), false );
				BriskGame.Instance.PauseTheGame( false );
				messageShown = true;
				processingTrigger = true;
				IsOpen = true;
				TutorialManager.Instance.SaveTutorial();
			}
			
		}
		
		private bool IsNextStateUnlocked()
		{
			TutorialState nextState = TutorialManager.Instance.GetState( nextStateID );
			if ( nextState != null )
			{
				return nextState.IsStateUnlocked();
			}
			return false;
		}
		
		/// <summary>
		/// Example: with or = {eStartSurvivalMode, eStartTimedMode}, and = {eCutCombo} and
		/// TriggersMet = {1, 2}, the or-check passes on 1 and the and-check finds 2, so the result
		/// is true. Empty lists add no condition, so a step with neither list is always unlocked.
		/// </summary>
		public bool IsStateUnlocked()
		{
			TutorialManager tutMan = TutorialManager.Instance;
			if ( orTriggers.Length > 0 )
			{
				bool unlocked = false;
				for ( int i=0; i < orTriggers.Length; i++ )
				{
					if ( tutMan.TriggersMet.Contains ((int)orTriggers[i] ) )
					{
						unlocked = true;
						break;
					}
				}
				
				if ( unlocked == false )
				{
					return false;
				}
			}
			
			if ( andTriggers.Length > 0 )
			{
				for ( int i=0; i < andTriggers.Length; i++ )
				{
					if ( tutMan.TriggersMet.Contains ((int)andTriggers[i] ) == false )
					{
						return false;
					}
				}
			}
			return true;
		}
			
		}
	
	private TutorialState[] states;
	
	private TutorialState curState;
	
	public static TutorialManager Instance
	{
		get 
		{
			lock (padlock)  
			{
				if (instance==null) {
					instance = new TutorialManager();
				}
				return instance;
			}
		}
	}
	
	#region Load / Save
	
	/// <summary>
	/// The file holds an int that is 1 when the tutorial was finished; otherwise it is 0, followed
	/// by a count and that many trigger ints. A finished file has no list, so every trigger ID is
	/// marked met instead. A missing file returns before the clear, leaving TriggersMet as it was.
	/// </summary>
	private void LoadTutorial()
	{
		MBinaryReader file = ResourceUtils.GetFileStream( "tutorial", "Data/Tutorial", "bytes", ResourceUtils.ResourcePathType.User);
		
		if ( file == null ) return;
		
		TriggersMet.Clear();
		bool tutorialFinished = (file.ReadInt() == 1);
		
		if ( tutorialFinished == false )
		{
			int count = file.ReadInt();
			for (int i=0; i < count; i++)
			{
				TriggersMet.Add( file.ReadInt() );
			}
		}
		else
		{
			for ( int i=0; i < (int)TutorialTriggerIDs.eNumTriggers; i++)
			{
				TriggersMet.Add(i);
			}
		}
		
		file.Close();
	}
	
	/// <summary>
	/// Writes the layout LoadTutorial reads to a .bak file first and only then replaces the real
	/// file, so a failure before the move leaves the old file in place. IO errors while preparing
	/// the folder or moving the file are swallowed and the save is skipped.
	/// </summary>
	private void SaveTutorial()
	{
		string filename = ResourceUtils.GetWriteFilePath( "tutorial.bytes", "Data/Tutorial", ResourceUtils.ResourcePathType.User);
		if ( filename == null )
			return;


		string workpath = filename + ".bak";

		// create paths if they don't exist already
		try
		{
			string dirName = System.IO.Path.GetDirectoryName( filename );
			
			if( !System.IO.Directory.Exists( dirName ) )
			{
				System.IO.Directory.CreateDirectory( dirName );
			}

			if ( System.IO.File.Exists( workpath ) )
			{
				System.IO.File.Delete( workpath );
			}
		}
		catch  
		{
			return; // can't read/write to this device..
		}


		MBinaryWriter file = new MBinaryWriter( workpath );
		
		bool tutorialFinished = IsTutorialFinished();
		file.Write( (tutorialFinished) ? 1 : 0 );
		
		if ( tutorialFinished == false )
		{
			file.Write( TriggersMet.Count );
			for (int i=0; i < TriggersMet.Count; i++)
			{
				file.Write( TriggersMet[i] );
			}
		}
		file.Close();
		file = null;

		// passed above work successfully, move file to fina file/dir.
		try
		{
			if ( System.IO.File.Exists( filename ) )
			{
				System.IO.File.Delete( filename );
			}

			System.IO.File.Move( workpath, filename );
		}
		catch 
		{
			// security errors or permission errors when writing..
		}
	}

	public static void DeleteTutorialData()
	{
		// Outside the editor nothing is deleted; inside it, the tutorial folder under the
		// project's Resources is removed and errors are ignored.
		if ( Application.isEditor == false )
		{
			return;
		}

		try
		{
			string worklistDataPathName = Application.dataPath + "/Resources/Data/Tutorial/";
			if ( System.IO.Directory.Exists( worklistDataPathName ) )
			{
				System.IO.Directory.Delete( worklistDataPathName, true );
			}
		}
		catch {}
		
	}
	#endregion
	
	#region MainLoop
	public bool IsMessagePending
	{ get { return (TriggerMessagesToProcess.Count > 0 ); } }

	/// <summary>
	/// Finished means no step is active, no message is waiting, and every trigger that has a
	/// message is in TriggersMet. Example: with triggers 0 and 1 met, an empty queue and no state,
	/// it returns true even if triggers 2 and 3 never fired.
	/// </summary>
	private bool IsTutorialFinished()
	{
		//the tutorial can only be over when no state is active
		if ( curState == null )
		{
			if ( TriggerMessagesToProcess.Count == 0 )
			{
				for (int i=0; i < this.TriggerMessages.Length; i++)
				{
					if (this.TriggerMessages[i] != null && !this.TriggersMet.Contains (i))
					{
						return false;
					}		
				}
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Runs each frame. A free panel lets the next queued message in; otherwise, while a trigger
	/// panel is up, the game is paused again if it was resumed. The current step's Update runs
	/// afterwards.
	/// </summary>
	public void Update()
	{
		// If trigger message is pending, bring it in
		if (GenericSystem.Instance != null && 
			GenericSystem.Instance.genericPanel != null && 
			GenericSystem.Instance.IsGenericPanelInUse() == false )
		{
			BringInNextTriggerMessage();
		}
		else if (processingTrigger)
		{
			if (BriskGame.Instance.isPaused == false)
			{
				BriskGame.Instance.PauseTheGame( false );
			}
		}

		if ( curState != null )
		{
			curState.Update();
		}
	}
	
	private TutorialState GetState( int stateID )
	{
		// ID 0 and out-of-range IDs give null, so a step whose next ID is 0 never advances.
		if ( stateID <= 0 || stateID >= this.states.Length )
			return null;
		return states[ stateID ];
	}
	
	public void ChangeState( int stateID )
	{
		// Uses the same bounds as GetState; an invalid ID leaves curState unchanged rather than
		// clearing it.
		if ( stateID <= 0 || stateID >= this.states.Length )
			return;
		
		curState = states[ stateID ];
	}
	
	private void BringInNextTriggerMessage()
	{
		// Shows at most one message per call; the rest stay queued until the panel is free on a
		// later Update.
		if (TriggerMessagesToProcess.Count > 0)
		{
			TutorialManager.IsOpen = true;
			
			// Takes the oldest pending message; messages are shown one at a time until the queue is empty
			string triggertext = TriggerMessagesToProcess.Dequeue();
			GenericSystem.Instance.BringInGenericPanel( true, "Tutorial", string.Empty, 
				"Ok", string.Empty, triggertext, string.Empty, string.Empty, 
				new GenericPanel.PanelInputDelegate( TutorialWindowClosed) , (string.Empty), false );
			
			// Adjust the state of the game accodingingly 
			processingTrigger = true;
			BriskGame.Instance.PauseTheGame( false );
			TutorialManager.IsOpen = true;
			SaveTutorial();
		}
	}
	
	/// <summary>
	/// Callback for the panel's Ok button; BackOutOfPanel does the same teardown and can be called
	/// directly.
	/// </summary>
	private static void TutorialWindowClosed (int buttonID, object data)
	{
		processingTrigger = false;
		GenericSystem.Instance.GenericSystemPanelManagerDismiss();
		BriskGame.Instance.UnPauseTheGame( BriskGame.ResumeState.eResume );
		TutorialManager.IsOpen = false;
	}

	public void BackOutOfPanel()
	{
		processingTrigger = false;
		GenericSystem.Instance.GenericSystemPanelManagerDismiss();
		BriskGame.Instance.UnPauseTheGame( BriskGame.ResumeState.eResume );
		TutorialManager.IsOpen = false;
	}
	
	#endregion
	
	#region Trigger Handling
	
	private void HandleTrigger( int triggerID)
	{
		// Out-of-range IDs and repeats are dropped, so a message is queued at most once, even
		// across sessions, because TriggersMet is loaded from disk. The trigger is recorded even
		// when it has no message.
		if (triggerID < 0 || triggerID >= (int)TutorialTriggerIDs.eNumTriggers ) return;
		
		//If the Trigger has already been met, do nothing.
		if (TriggersMet.Contains(triggerID)) return;
		
		//If there is a tutorial message for this trigger, then queue it up to be handled
		if (TriggerMessages[triggerID] != null)
		{
			TriggerMessagesToProcess.Enqueue(TriggerMessages[triggerID]);
		}
		
		TriggersMet.Add(triggerID);
	}
	
	#endregion
	
	#region Event handling
	private bool OnEvent(SMEvent ev)
	{
		switch  (ev.EventName() ) 
		{
		case "tutorial_trigger": 
			if (ev.EventData () is TutorialTriggerIDs) { HandleTrigger((int)ev.EventData());}
			break;
		}
		// Always returns false.
		return false;
	}
	#endregion
}
