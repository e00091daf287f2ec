// Stand-in for Unity's Java bridge: a Java class is the C# class of the same full name (the
// Android side's stand-ins, in stubs/Services/Android). Members are reached by name; objects that
// come back are wrapped again.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        internal Type type;
        internal object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = JavaType(className);
            instance = args == null || type.IsAbstract ? null : Activator.CreateInstance(type, args.Select(Unwrap).ToArray());
        }

        internal AndroidJavaObject(Type type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        private static Type JavaType(string className)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                ?? Type.GetType(className + ", Services", true);
        }

        private static object Unwrap(object arg)
        {
            AndroidJavaObject wrapped = arg as AndroidJavaObject;
            return wrapped == null ? arg : wrapped.instance ?? wrapped.type;
        }

        private static T Wrap<T>(object value)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
            {
                return value == null ? default(T) : (T)(object)new AndroidJavaObject(value.GetType(), value);
            }
            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }

        private object Invoke(string methodName, object[] args)
        {
            object[] unwrapped = args.Select(Unwrap).ToArray();
            // A method is chosen by name and argument count only, and the first match wins; Unity
            // instead picks the Java method whose signature fits the argument types.
            MethodInfo method = type.GetMethods(Members).First(m => m.Name == methodName && m.GetParameters().Length == unwrapped.Length);
            return method.Invoke(method.IsStatic ? null : instance, unwrapped);
        }

        private object Read(string fieldName)
        {
            FieldInfo field = type.GetField(fieldName, Members);
            return field != null ? field.GetValue(field.IsStatic ? null : instance) : type.GetProperty(fieldName, Members).GetValue(instance);
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Wrap<T>(Invoke(methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T Get<T>(string fieldName)
        {
            return Wrap<T>(Read(fieldName));
        }

        public T GetStatic<T>(string fieldName)
        {
            return Wrap<T>(Read(fieldName));
        }

        /// <summary>
        /// Dispose does nothing in this stub, whereas Unity's releases the Java object reference it
        /// holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, (object[])null)
        {
        }
    }
}
