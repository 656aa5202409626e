/*
 * Unity component holding a per-object camera size, defaulting to 8.
 */
using UnityEngine;

public class CameraAnchor : MonoBehaviour {
	public float cameraSize = 8;
	
}
