using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

// The engine stand-in is one static world (paths, objects, clock), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestSetup
{
	// The game's and the plug-ins' static fields as they were before any game code ran.
	static Dictionary<FieldInfo, object> sStart;

	// The game keeps its singletons and caches in statics, for one run of the app (the state machine and
	// its event ids, the settings, the user, the loading screen, ...). This starts a new run by putting
	// every static field back as it started: the first call (first thing in every test) notes them, later
	// calls restore them, arrays as copies and collections empty, as the game's start. EngineHost.Reset
	// does the engine.
	public static void ResetGame()
	{
		bool first = sStart == null;
		if (first)
		{
			sStart = new Dictionary<FieldInfo, object>();
		}
		List<Type> types = new List<Type>(typeof(StateMachine).Assembly.GetTypes());
		types.AddRange(typeof(UIButton).Assembly.GetTypes());
		types.Add(typeof(SMEventTemplate<SMEventGeneric>));
		foreach (Type type in types)
		{
			// TargetOffscreenEffect's initialiser reads the main camera: the first round sets it.
			if (type.ContainsGenericParameters || type == typeof(TargetOffscreenEffect))
			{
				continue;
			}
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsLiteral || field.IsInitOnly)
				{
					continue;
				}
				if (first)
				{
					sStart[field] = field.GetValue(null);
					continue;
				}
				object start = sStart[field];
				if (start is Array)
				{
					start = ((Array)start).Clone();
				}
				else if (start is ICollection)
				{
					start = Activator.CreateInstance(start.GetType());
				}
				field.SetValue(null, start);
			}
		}
	}
}
