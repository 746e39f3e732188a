// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine; the Android device is not here):
// every call is logged and answered with a fresh stand-in Java object (for object results) or the default value.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_Name;
		public AndroidJavaObject(string className, params object[] args) { m_Name = className; }

		protected static T Answer<T>(string what)
		{
			Debug.Log("Android (not here): " + what);
			return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(what) : default;
		}

		public void Call(string methodName, params object[] args) => Answer<object>(m_Name + "." + methodName + "(" + string.Join(", ", args) + ")");
		public void Dispose() { }
		public override string ToString() => m_Name;
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string m_Class;
		public AndroidJavaClass(string className) : base(className) { m_Class = className; }
		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(m_Class + "." + methodName + "(" + string.Join(", ", args) + ")");
		public T GetStatic<T>(string fieldName) => Answer<T>(m_Class + "." + fieldName);
		public void SetStatic<T>(string fieldName, T val) => Answer<object>(m_Class + "." + fieldName + " = " + val);
	}
}
