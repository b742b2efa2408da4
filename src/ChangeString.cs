/*
 * Lazily created singleton of string helpers. It replaces underscores, splits on '|' and rejoins
 * with CRLF, and formats a count of seconds either as m:ss or as spelled-out days, hours, minutes
 * and seconds. Both formatters truncate fractions of a second through the int cast.
 */
using UnityEngine;

public class ChangeString
{
	private static ChangeString instance = null;
	public static ChangeString Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ChangeString();
			}
			return instance;
		}
	}
	
	public string RemoveUnderScores(string inStringtoMod)
	{
        return inStringtoMod.Replace('_', ' ');
	}
	
	public string[] GetBrokenString(string inString)
	{
		return inString.Split('|');
	}
	
	public string AddLineBreaks( string inString )
	{
		string[] brokenString = GetBrokenString(inString);
		inString = string.Empty;
		int i;
		// Every piece but the last gets a CRLF, so "a|b|c" gives a, CRLF, b, CRLF, c with no
		// trailing break. Input without '|' comes back unchanged.
		for (i = 0; i < brokenString.Length - 1; i++)
		{
			inString += brokenString[i] + "\r\n";
		}
        inString += brokenString[brokenString.Length-1];
		return inString;
	}
	
	public string ConvertTotalSecsToString (float inSecs)
	{	
		string displayString = string.Empty;
		
		int minutes     = 0;
		int seconds     = 0;
		int hundredths  = 0;
		
        int totSecs = (int)inSecs;
        // Multiplying and then dividing by 100 leaves seconds equal to the truncated input. 125.7
        // gives 2:05, and minutes are not capped, so 3700 gives 61:40.
        hundredths  = totSecs * 100;
        seconds     = hundredths / 100;
        minutes     = seconds / 60;		// 60 seconds in a minute
        seconds     = seconds - (60 * minutes);
		
		displayString += minutes.ToString() + ":" + ( seconds < 10 ? "0" : "" ) + seconds.ToString();
		
		return displayString;
	}
	
	public string ConvertTotalSecsToStringText(float inSecs)
	{
        string displayString = string.Empty;
		
		int days = 0;		// 24 hours in a day
		int hours = 0;		// 60 min in an hour
		int minutes = 0;	// 60 seconds in a minute
		int seconds;
		
        int totSecs = (int)inSecs;
		minutes = totSecs / 60;
		hours = minutes / 60;
		days = hours / 24;
		
		minutes = minutes - 60 * hours;
		hours = hours - 24 * days;
		// Seconds is what remains after whole days, hours and minutes are removed. 90061 gives 1
		// day, 1 hour, 1 minute and 1 second.
		seconds = totSecs - minutes * 60 - hours * 60 * 60 - days * 24 * 60 * 60;
		
		if(days == 0 && hours == 0 && minutes == 0 && seconds == 0)
			displayString = "0 Seconds ";
		
		if(days > 0)
			displayString = displayString + days.ToString() + ((days == 1) ? " Day " : " Days ");
		
        if (hours > 0)
            displayString = displayString + hours.ToString() + ((hours == 1) ? " Hour " : " Hours ");
		
        if (minutes > 0)
            displayString = displayString + minutes.ToString() + ((minutes == 1) ? " Minute " : " Minutes ");
		
        // Seconds are dropped once there is a day, so 90061 prints "1 Day 1 Hour 1 Minute ". Each
        // non-empty result ends in a space.
        if (days <= 0 && seconds > 0)
            displayString = displayString + seconds.ToString() + ((seconds == 1) ? " Second " : " Seconds ");
		
		return displayString;
	}
}
