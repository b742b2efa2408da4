// The game's lines of the screen print: the state machine's state, the panels up with the controls a press reaches, the texts
// showing, and in a round its score, health and time. The machine is read, never started, from here.
using System;
using System.Collections.Generic;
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
				PrintControls(manager.CurrentPanel.transform);
			}
		}
		// The About panel is moved into view instead of being brought in by its manager (it stays active
		// out of view); its lines are printed here.
		MenuSystem menu = MenuSystem.Instance;
		AboutPanel about = menu != null ? menu.aboutPanel : null;
		if (about != null && about.transform.position == AboutPanel.BringInPosition)
		{
			Console.WriteLine("  panel " + about.name + " (moved into view)");
			PrintControls(about.transform);
			PrintAboutList(about);
		}
		// The news button in view: UpdateNewsButton brings the one shown to z 40 and the other to z -40.
		MainPanel main = menu != null ? menu.mainPanel : null;
		if (main != null && main.gameObject.active)
		{
			Console.WriteLine("  news button " + (main.newsButtonNew.transform.localPosition.z > main.newsButton.transform.localPosition.z ? "NewsButtonNew (new)" : "NewsButton"));
		}
		// Texts on inactive objects (dismissed panels) are not found, so these are the ones showing.
		foreach (SpriteText text in UnityEngine.Object.FindObjectsOfType(typeof(SpriteText)))
		{
			if (!text.IsHidden() && text.Text != string.Empty && (about == null || !Under(text.transform, about.transform)))
			{
				Console.WriteLine("  text " + text.name + ": " + text.Text.Replace("\n", " | "));
			}
		}
		// The gear store's list while its panel is up: each item's name, status and icon, and the selection.
		EnterCodePanel codePanel = (EnterCodePanel)UnityEngine.Object.FindObjectOfType(typeof(EnterCodePanel));
		if (codePanel != null)
		{
			for (int i = 0; i < codePanel.storeItemList.Count; i++)
			{
				StoreItemContainer item = codePanel.storeItemList.GetItem(i).gameObject.GetComponent<StoreItemContainer>();
				PackedSprite icon = item.gameObject.GetComponentInChildren<PackedSprite>();
				Console.WriteLine("  store item " + i + " " + item.CharName + ": " + item.CurrentStatus + ", icon " + (icon == null ? "none" : icon.name)
					+ (i == codePanel.CurrentItemSelected ? ", selected" : ""));
			}
		}
		if (machine.isInGameState())
		{
			BriskGame game = BriskGame.Instance;
			Console.WriteLine("  score " + game.CurrentScore + ", health " + game.currentHealth + ", time " + game.currentTime.ToString("F1") + " s");
			// The results board's figures beside its texts: the score its tally counts up to and the best for this
			// side and mode.
			BonusBoardPanel board = GameSystem.Instance != null ? GameSystem.Instance.bonusBoardPanel : null;
			if (board != null && board.IsOpen())
			{
				Console.WriteLine("  results board: counts up to " + game.CurrentScore + ", best " + game.bestScore + " (" + (game.Allegiance ? "light" : "dark") + " side, " + (game.TimeTrial ? "time trial" : "survival") + ")");
			}
			// The targets in flight, where a swipe meets them (pixels from the top left); friendlies glow.
			foreach (Target target in GameFactory.Instance.activeTargets)
			{
				if (target.targetState != Target.TargetStates.ePreLaunch && !target.IsDead())
				{
					Vector3 p = Camera.main.WorldToScreenPoint(target.transform.position);
					Console.WriteLine("  target " + target.name + " at " + p.x.ToString("F0") + "," + (Screen.height - p.y).ToString("F0") + (target.IsFriendly() ? " (friendly)" : ""));
				}
			}
			// Boss mode: the HUD's boss bars, its health and the share of its cut window left.
			HudPanel hud = GameSystem.Instance != null ? GameSystem.Instance.hudPanel : null;
			if (GameMode.CurrentGame != null && GameMode.CurrentGame.bossManager.IsInBossMode && hud != null)
			{
				Console.WriteLine("  boss mode: boss health " + (hud.BossHealthProgressBar.Value * 100f).ToString("F0") + "%, window left " + (hud.BossTimeProgressBar.Value * 100f).ToString("F0") + "%");
			}
		}
	}

	// The controls on the panel that a `press NAME` (or `type NAME TEXT`) reaches: shown and wired to a
	// handler; a toggle with the state it shows. Controls of one name (both code buttons are "GearButton")
	// are one entry.
	static void PrintControls(Transform panel)
	{
		List<string> names = new List<string>();
		string line = string.Empty;
		foreach (AutoSpriteControlBase control in UnityEngine.Object.FindObjectsOfType(typeof(AutoSpriteControlBase)))
		{
			if (control.IsHidden() || control.scriptWithMethodToInvoke == null || control.methodToInvoke == string.Empty
				|| !OnPanel(control.transform, panel) || names.Contains(control.name))
			{
				continue;
			}
			names.Add(control.name);
			line += " " + control.name;
			if (control is UIStateToggleBtn)
			{
				line += "(state " + ((UIStateToggleBtn)control).StateNum + ")";
			}
			else if (control is UITextField)
			{
				line += "(text field)";
			}
			else if (!string.IsNullOrEmpty(control.Text))
			{
				line += "(\"" + control.Text + "\")";
			}
		}
		if (line != string.Empty)
		{
			Console.WriteLine("    controls:" + line);
		}
	}

	// SetState brings one of the three lists to the front (z -2, the others -40): its title, row count and
	// first rows.
	static void PrintAboutList(AboutPanel about)
	{
		UIScrollList shown = about.legalList;
		if (about.creditsList.transform.localPosition.z > shown.transform.localPosition.z)
		{
			shown = about.creditsList;
		}
		if (about.helpList.transform.localPosition.z > shown.transform.localPosition.z)
		{
			shown = about.helpList;
		}
		string rows = string.Empty;
		for (int i = 0, listed = 0; i < shown.Count && listed < 3; i++)
		{
			string row = ((CreditsContainer)shown.GetItem(i)).creditsText.Text.Trim();
			if (row != string.Empty)
			{
				rows += " | " + row;
				listed++;
			}
		}
		Console.WriteLine("    " + about.screenTitle.Text + ": " + shown.Count + " rows" + rows + " | ...");
	}

	static bool Under(Transform t, Transform root)
	{
		for (; t != null; t = t.parent)
		{
			if (t == root)
			{
				return true;
			}
		}
		return false;
	}

	// Under the panel and not under another panel inside it.
	static bool OnPanel(Transform t, Transform panel)
	{
		for (; t != null && t != panel; t = t.parent)
		{
			if (t.GetComponent<UIPanelBase>() != null)
			{
				return false;
			}
		}
		return t == panel;
	}
}
