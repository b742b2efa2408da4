// The game's lines of the screen print: the state machine's state, the panels up, the texts showing, and
// in a round its score, health and time. The machine is read, never started, from here.
using System;
using System.Reflection;
using UnityEngine;

public static class BriskScreen
{
	public static void Print()
	{
		StateMachine machine = (StateMachine)typeof(StateMachine).GetField("g_MainInstance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		if (machine == null)
		{
			return;
		}
		object state = typeof(StateMachine).GetField("mCurrentState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(machine);
		object substate = typeof(StateMachine).GetField("mSubstate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(machine);
		Console.WriteLine("  state " + (state == null ? "none" : state.GetType().Name + " " + substate));
		foreach (UIPanelManager manager in UnityEngine.Object.FindObjectsOfType(typeof(UIPanelManager)))
		{
			if (manager.CurrentPanel != null)
			{
				Console.WriteLine("  panel " + manager.CurrentPanel.name + " (" + manager.name + ")");
			}
		}
		// Texts on inactive objects (dismissed panels) are not found, so these are the ones showing.
		foreach (SpriteText text in UnityEngine.Object.FindObjectsOfType(typeof(SpriteText)))
		{
			if (!text.IsHidden() && text.Text != string.Empty)
			{
				Console.WriteLine("  text " + text.name + ": " + text.Text.Replace("\n", " | "));
			}
		}
		if (machine.isInGameState())
		{
			BriskGame game = BriskGame.Instance;
			Console.WriteLine("  score " + game.CurrentScore + ", health " + game.currentHealth + ", time " + game.currentTime.ToString("F1") + " s");
		}
	}
}
