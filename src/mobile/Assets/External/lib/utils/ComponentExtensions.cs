/*
 * Adds a Component extension that takes the first T component of each direct child, skipping
 * deeper descendants.
 */
using System.Collections.Generic;
using UnityEngine;

namespace lib.utils
{
public static class ComponentExtensions
{
	// the T components of the direct children only, in child order
	public static List<T> GetComponentsInImmediateChildren<T>(this Component inComponent, bool inIncludeInactive) where T : Component
	{
		List<T> result = new List<T>();
		Transform parent = inComponent.transform;
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			// activeInHierarchy also drops children of an inactive parent, so none are found there
			// unless inIncludeInactive is set.
			if (!inIncludeInactive && !child.gameObject.activeInHierarchy)
			{
				continue;
			}
			T component = child.GetComponent<T>();
			if (component != null)
			{
				result.Add(component);
			}
		}
		return result;
	}
}
}
