/*
 * Reads a versioned JSON file of notification entries when local push is enabled in AppSettings.
 * It walks each entry and works out an alarm time from an optional date plus an optional offset.
 * Entries whose date has passed, or that have no message, are skipped. InitPushNotifications only
 * checks the same setting.
 */
using System.IO;
using UnityEngine;
using MTools;

public
static class PushNotifications {

	public static
	void InitPushNotifications()
	{
		if(!AppSettings.Instance().LocalPushedEnabled())
		{
			return;
		}
	}

	public static
	void RegisterLocalNotifications()
	{
		if(!AppSettings.Instance().LocalPushedEnabled())
		{
			return;
		}

		byte[] bytes = ResourceUtils.GetFileBytes("notifications", "System", "bytes", ResourceUtils.ResourcePathType.Versioned);

		if(bytes == null)
		{
			Debug.Log("PushNotifications: Error: No Notifications File Found");
			return;
		}

		string text = string.Empty;

		// Each byte becomes one char, so the text is correct only for single-byte characters; a
		// multi-byte UTF-8 sequence turns into several chars.
		for(int index = 0, length = bytes.Length; index < length; index ++)
		{
			text += (char)bytes[index];
		}

		MTools.MJson json = new MJson(text, false);
		
		if(json == null)
		{
			Debug.Log("AppSettings: Error: Failed to load json data");
			return;
		}

		MTools.MDictionary root = json.GetDictionary();

		if(root == null)
		{
			return;
		}

		MTools.MArray notifications = (MTools.MArray)root.objectWithKey("notifications");

		if(notifications == null)
		{
			return;
		}

		long epochTimeNow = MTools.MTime.CurrentTimeSinceEpoch();
		long epochAlarmDate = 0;

		for(int index = 0, range = notifications.count(); index < range; index ++)
		{
			MTools.MDictionary notification = (MTools.MDictionary)notifications.objectAtIndex(index);

			if(notification == null)
			{
				continue;
			}

			MTools.MObject value = (MTools.MObject)notification.objectWithKey("date");

			// An entry with no date is timed from now. For example, with now at 1000 and
			// time_from_0 at 60, its alarm is 1060.
			if(value == null)
			{
				epochAlarmDate = epochTimeNow;
			}
			else
			{
				string date = value.valueAsString();
				epochAlarmDate = MTools.MTime.TimeSinceEpoch(date);

				// Dates already in the past are skipped before any offset is added.
				if(epochAlarmDate < epochTimeNow)
				{
					continue;
				}
			}

			value = (MTools.MObject)notification.objectWithKey("time_from_0");

			if(value != null)
			{
				epochAlarmDate += value.valueAsInt();
			}

			value = (MTools.MObject)notification.objectWithKey("message");

			if(value == null)
			{
				continue;
			}
		}
	}
}
