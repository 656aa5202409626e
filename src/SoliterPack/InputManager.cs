using UnityEngine;

namespace SoliterPack
{
	/// <summary>
	/// Reads the pointer each frame, finds what lies under it and raises the phase of the touch.
	/// </summary>
	public class InputManager : MonoBehaviour
	{
		public enum InputPhase { DOWN, MOVE, UP }

		public delegate void InputEventHandler(InputPhase inputPhase);
		public static event InputEventHandler InputEvent;

		public static InputManager instance;

		/// <summary>
		/// What lies under the pointer, topmost first; its collider is null over empty table.
		/// </summary>
		public RaycastHit2D currentHitInfo;

		void Awake()
		{
			instance = this;
		}

		void Update()
		{
			if(Input.GetMouseButtonDown(0))
			{
				SendInput(InputPhase.DOWN);
			}
			else if(Input.GetMouseButton(0))
			{
				SendInput(InputPhase.MOVE);
			}
			else if(Input.GetMouseButtonUp(0))
			{
				SendInput(InputPhase.UP);
			}
		}

		private void SendInput(InputPhase phase)
		{
			Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			currentHitInfo = Physics2D.Raycast(new Vector2(worldPoint.x, worldPoint.y), Vector2.zero);

			if(InputEvent != null)
			{
				InputEvent(phase);
			}
		}
	}
}
