// Stand-in for the script runtime that converted scripts use (UnityScript.Lang's Array and UnityRuntimeServices, Boo.Lang.Runtime).
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		internal List<object> items = new List<object>();
		public int length { get { return items.Count; } }
		public void Push(object value) { items.Add(value); }
		public IEnumerator GetEnumerator() { return new Enumerator { array = this }; }

		// Reads the array as it is at each step, so pushes during a walk are seen.
		internal class Enumerator : IEnumerator
		{
			internal Array array;
			internal int index = -1;
			public object Current { get { return array.items[index]; } }
			public bool MoveNext() { return ++index < array.items.Count; }
			public void Reset() { index = -1; }
		}
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object collection) { return ((IEnumerable) collection).GetEnumerator(); }

		// Writes the value back to the element the enumerator stands on.
		public static void Update(IEnumerator enumerator, object value)
		{
			Array.Enumerator e = enumerator as Array.Enumerator;
			if (e != null) e.array.items[e.index] = value;
		}
	}
}

namespace Boo.Lang.Runtime
{
	// The converted scripts import this namespace; nothing in it is called.
	public static class RuntimeServices {}
}
