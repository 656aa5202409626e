using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Shared helpers for colors, time and easing.
/// </summary>
public static class Utils {
	
	//hex to color converter (hex - unity fake hex)
	public static Color HexToColor(string hex)
	{
		// Expects at least six hex digits RRGGBB, without '#'; alpha is always opaque.
		byte r = byte.Parse(hex.Substring(0,2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), NumberStyles.HexNumber);
		return new Color32(r,g,b, 255);
	}

	//from seconds to string
	public static string GetTimeString(float time)
	{
		// Example: 125.7 seconds gives "02:05". Minutes are not wrapped into hours, so 3700
		// seconds gives "61:40".
		int seconds = Mathf.FloorToInt(time % 60);	
		string secondsString = seconds.ToString();
		
		if(secondsString.Length < 2)
		{
			secondsString = "0" + secondsString;
		}
		
		int minutes = Mathf.FloorToInt(time / 60);
		
		string minutesString = minutes.ToString();
		
		if(minutesString.Length < 2)
		{
			minutesString = "0" + minutesString;
		}
		
		return minutesString + ":" 	+ secondsString;
	}
	
	//function performs some nice easing offset
	public static float DynamicSpeed(float ratio)
	{
		// Smoothstep 3r^2 - 2r^3: 0 maps to 0, 0.5 to 0.5 and 1 to 1, with zero slope at both
		// ends.
		return Mathf.Pow(ratio, 2f) * 3f - Mathf.Pow(ratio, 3f) * 2f;
	}
	
	//returns system time in seconds
	public static double GetTime()
	{
		// Ticks are 100 ns units, so dividing by 10^7 gives whole seconds of local time.
		return Math.Round(System.DateTime.Now.Ticks / Math.Pow(10 , 7));
	}
	
	//converts string to system time in seconds
	public static double StringToTime(string timeString)
	{
		double result;
		
		// Unparsable input returns 0, which is earlier than any real time.
		if(double.TryParse(timeString, out result))
		{
			return result;
		}
		
		return 0;
	}
	
}
