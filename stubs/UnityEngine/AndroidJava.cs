// Stands in for UnityEngine.AndroidJavaClass/AndroidJavaObject: the device, answering the calls JavaUtils makes.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string m_ClassName;
        internal AndroidJavaObject(string className) { m_ClassName = className; }

        // The activity is the only static field read (UnityPlayer.currentActivity).
        public T GetStatic<T>(string fieldName)
        {
            object v = fieldName == "currentActivity" ? new AndroidJavaObject("android.app.Activity") : null;
            return v is T t ? t : default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object v = null;
            switch (methodName)
            {
                case "DeviceElapsedRealtime": v = (long)(Engine.s_RealTime * 1000); break;
                case "getAppVersionCode": v = Engine.AppVersionCode; break;
                case "getTextFromClipboard": v = Engine.Clipboard; break;
            }
            // Any other method name gives default(T) here, where Unity would call into Java and
            // throw for a missing method.
            return v == null ? default(T) : (T)Convert.ChangeType(v, typeof(T));
        }

        /// <summary>
        /// The call is only logged, and no Java code runs.
        /// </summary>
        public void CallStatic(string methodName, params object[] args) { Engine.Log.WriteLine("Android call: " + m_ClassName + "." + methodName); }

        public override string ToString() { return m_ClassName; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
