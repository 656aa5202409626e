/*
 * Emits 50 particles on Start, then destroys its game object one second later.
 */
using UnityEngine;
using System.Collections;

public class EmitScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		particleSystem.Emit(50);
		StartCoroutine(DestroyCoroutine());	
	}

	IEnumerator DestroyCoroutine()
	{
		yield return new WaitForSeconds(1f);
		Destroy(this.gameObject);
	}
}
