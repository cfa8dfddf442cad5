// Stand-in for UnityEngine (the Unity engine): AndroidJavaObject/AndroidJavaClass — there is no Android here: each call is printed, reads give default values.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) : this(className, "<init>")
        {
        }

        protected AndroidJavaObject(string className, string how)
        {
            this.className = className;
            Note(how);
        }

        void Note(string member)
        {
            Console.WriteLine("AndroidJava: " + className + "." + member);
        }

        public T GetStatic<T>(string fieldName)
        {
            Note(fieldName);
            return default(T);
        }

        public T Get<T>(string fieldName)
        {
            Note(fieldName);
            return default(T);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Note(methodName);
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Note(methodName);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, "<class>")
        {
        }
    }
}
