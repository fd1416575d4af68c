/*
 * Keeps a public, inspector-editable list of Unity objects on a component and does nothing else
 * with it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex.KdDebug
{
	public class StorageChecker : MonoBehaviour
	{
		public List<Object> objs;
	}
}
