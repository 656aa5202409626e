using UnityEngine;

namespace SoliterPack
{
	/// <summary>
	/// Marks the root of the "ui" level and keeps it across level loads, so the ui is loaded once
	/// and every game level is loaded under it.
	/// </summary>
	public class UIHolder : MonoBehaviour
	{
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
