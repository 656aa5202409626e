/*
 * Destroys its game object lifeTime seconds after Start, through a coroutine that waits once.
 */
using UnityEngine;
using System.Collections;

public class DestroyOnTime : MonoBehaviour {

	public float lifeTime;

	// Use this for initialization
	void Start () {
		StartCoroutine(DestroyCoroutine());	
	}

	IEnumerator DestroyCoroutine()
	{		
		yield return new WaitForSeconds(lifeTime);
		Destroy(this.gameObject);
	}
}
