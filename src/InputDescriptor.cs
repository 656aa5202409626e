/*
 * Declares an empty class whose constructor does nothing.
 */
using UnityEngine;

public class InputDescriptor
{
	public InputDescriptor()
	{
		
	}
}
