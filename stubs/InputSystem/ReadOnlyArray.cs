// Stand-in for UnityEngine.InputSystem.Utilities (ReadOnlyArray): a read-only view of a list.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities {
	public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue> {
		private readonly IList<TValue> m_Array;

		/// <summary>
		/// Takes any IList, while the Input System's ReadOnlyArray takes an array.
		/// </summary>
		public ReadOnlyArray(IList<TValue> array) {
			m_Array = array;
		}

		public int Count {
			get { return m_Array == null ? 0 : m_Array.Count; }
		}

		public TValue this[int index] {
			get {
				if (m_Array == null) {
					throw new System.IndexOutOfRangeException();
				}
				return m_Array[index];
			}
		}

		public IEnumerator<TValue> GetEnumerator() {
			for (int i = 0; i < Count; i++) {
				yield return m_Array[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
