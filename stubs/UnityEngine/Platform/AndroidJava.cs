// Stand-in for UnityEngine (the Unity engine): AndroidJavaObject/AndroidJavaClass — there is no Android here: each call is printed with its arguments, a read of an object gives a stand-in object of that name, other reads give default values.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) : this(className, "<init>", args)
        {
        }

        // A null how makes the stand-in of an object read, which no call made.
        protected AndroidJavaObject(string className, string how, params object[] args)
        {
            this.className = className;
            if (how != null)
            {
                Note(how, args);
            }
        }

        void Note(string member, object[] args)
        {
            Console.WriteLine("AndroidJava: " + className + "." + member + "(" + string.Join(", ", Array.ConvertAll(args, a => a ?? "null")) + ")");
        }

        T Read<T>(string member, object[] args)
        {
            Note(member, args);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(member, null, args) : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Read<T>(fieldName, new object[0]);
        }

        public T Get<T>(string fieldName)
        {
            return Read<T>(fieldName, new object[0]);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Read<T>(methodName, args);
        }

        public void Call(string methodName, params object[] args)
        {
            Note(methodName, args);
        }

        public override string ToString()
        {
            return className;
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
