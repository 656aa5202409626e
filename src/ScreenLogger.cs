/*
 * Collects log messages in one static string and draws them in a near full-screen GUI box.
 */
using UnityEngine;

public class ScreenLogger : MonoBehaviour
{
	private static string messageString = "";

	public static void Log(string message)
	{
		messageString += message + "\n";
	}

	void OnGUI()
	{
		GUI.Box(new Rect(10, 10, Screen.width - 20, Screen.height - 20), messageString);
	}

}
