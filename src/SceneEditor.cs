/*
 * Unity component that removes itself from its object on Awake.
 */
using UnityEngine;


public class SceneEditor : MonoBehaviour {

	void Awake () 
	{
			Destroy (this);
	}

}
