/*
 * Blinks the sprite twice on Start: each cycle eases it from transparent to white over half a
 * second, then back to transparent.
 */
using UnityEngine;
using System.Collections;

public class HintEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(EffectCoroutine());
	}

	IEnumerator EffectCoroutine()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();

		float startTime = Time.time;
		float processTime = 0.5f;
		float delta = 0f;
		
		for(int i = 0; i < 2; i++)
		{
			while(delta < processTime)
			{				
				float ratio = delta / processTime;
				// DynamicSpeed eases the ratio as 3r² − 2r³, so 0.25 maps to about 0.156 and 0.5
				// stays 0.5.
				sr.color = Color.Lerp(Color.clear, Color.white, Utils.DynamicSpeed(ratio));
				yield return null;
				delta = Time.time - startTime;
			}
			
			// Resetting the clock for each phase makes every fade run its own 0.5 seconds from
			// zero.
			startTime = Time.time;
			delta = 0f;
			
			while(delta < processTime)
			{				
				float ratio = delta / processTime;
				sr.color = Color.Lerp(Color.white, Color.clear, Utils.DynamicSpeed(ratio));
				yield return null;
				delta = Time.time - startTime;
			}
			
			startTime = Time.time;
			delta = 0f;
		}
	}
}
