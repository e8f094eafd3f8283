// Small working replacement for UnityScript's dynamic Array (outside code, not had here), with
// the members SortParts and UIBase call. Not UnityScript's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		private List<object> m_items = new List<object>();
		public int length { get { return m_items.Count; } }
		public void Add(object item) { m_items.Add(item); }
		public System.Array ToBuiltin(System.Type type)
		{
			System.Array a = System.Array.CreateInstance(type, m_items.Count);
			for (int i = 0; i < m_items.Count; i++) a.SetValue(m_items[i], i);
			return a;
		}
		public IEnumerator GetEnumerator() { return new List<object>(m_items).GetEnumerator(); }
	}
}
