// Stand-in for Unity's AndroidJavaClass / AndroidJavaObject (JNI calls into the Android device).
// There is no device here: the activity and content resolver are plain objects, and the one value
// the game reads, Settings.Secure "android_id", is a stable id made from this machine's name.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly string m_ClassName;

        public AndroidJavaObject(string className)
        {
            m_ClassName = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName, new object[0]);
        }

        protected T Answer<T>(string member, object[] args)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(m_ClassName + "." + member);
            if (typeof(T) == typeof(string) && member == "getString" && args.Length == 2 && (string)args[1] == "android_id")
            {
                uint hash = 2166136261;
                foreach (char c in Environment.MachineName)
                    hash = (hash ^ c) * 16777619;
                return (T)(object)hash.ToString("x8");
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }
    }
}
