/*
 * Lets an animation event call a method by name, through SendMessage, on a GameObject picked by
 * index from a configured list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationEvent : MonoBehaviour
{
    [Serializable]
	public class CallFunction {
		public GameObject functionGameObject;
		public string functionName;
	}

	public List<AnimationEvent.CallFunction> functions;

	public void TriggerFunction(int index)
	{
		if (functions[index] != null && functions[index].functionGameObject != null)
		{	
			functions[index].functionGameObject.SendMessage (functions[index].functionName);
		}
	}
}
