// Stand-in for the engine's Java bridge (part of the headless engine stand-in): Java class names map to .NET
// types registered by the Android stand-in, and calls are made on them by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public static class AndroidJavaRuntime
    {
        private static readonly Dictionary<string, Type> s_classes = new Dictionary<string, Type>();

        // "java/util/Locale" and "java.util.Locale" name the same class.
        public static void ClassRegister(string javaClassName, Type type)
        {
            s_classes[NameNormalize(javaClassName)] = type;
        }

        internal static Type ClassFind(string javaClassName)
        {
            Type type;
            if (s_classes.TryGetValue(NameNormalize(javaClassName), out type)) return type;
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + javaClassName);
        }

        private static string NameNormalize(string name) { return name.Replace('/', '.'); }
    }

    /// <summary>
    /// Unlike Unity's class, this one does not implement IDisposable, so it cannot be used in a
    /// using statement or disposed.
    /// </summary>
    public class AndroidJavaObject
    {
        protected readonly Type m_type;
        private readonly object m_instance;

        /// <summary>
        /// This stub has only this internal constructor, unlike Unity, whose public constructor
        /// builds a new Java object from a class name and constructor arguments.
        /// </summary>
        internal AndroidJavaObject(Type type, object instance)
        {
            m_type = type;
            m_instance = instance;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(m_type, m_instance, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Result<T>(Invoke(m_type, m_instance, methodName, args));
        }

        // Finds the public method of that name and argument count on the type (static when target is null).
        protected static object Invoke(Type type, object target, string methodName, object[] args)
        {
            if (args == null) args = new object[0];
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                AndroidJavaObject wrapped = args[i] as AndroidJavaObject;
                values[i] = wrapped != null ? wrapped.m_instance : args[i];
            }

            BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            foreach (MethodInfo method in type.GetMethods(flags))
            {
                if (method.Name != methodName) continue;
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length != values.Length) continue;
                object[] converted = ArgumentsConvert(parameters, values);
                if (converted == null) continue;
                try
                {
                    return method.Invoke(target, converted);
                }
                catch (TargetInvocationException exception)
                {
                    // The .NET exception thrown by the target method is rethrown as it is, whereas
                    // Unity hands a Java exception to C# as an AndroidJavaException.
                    ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
        }

        // The values fitted to the parameter types (numbers converted), or null when they do not fit.
        private static object[] ArgumentsConvert(ParameterInfo[] parameters, object[] values)
        {
            object[] converted = new object[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                Type parameterType = parameters[i].ParameterType;
                object value = values[i];
                if (value == null)
                {
                    if (parameterType.IsValueType) return null;
                }
                else if (!parameterType.IsInstanceOfType(value))
                {
                    // Numbers are converted to the parameter's primitive type here, whereas Unity
                    // builds the Java signature from the argument types, so that a long passed for
                    // an int parameter finds no method there.
                    if (!parameterType.IsPrimitive || !(value is IConvertible)) return null;
                    try { value = Convert.ChangeType(value, parameterType); }
                    catch (Exception) { return null; }
                }
                converted[i] = value;
            }
            return converted;
        }

        protected static T Result<T>(object value)
        {
            if (value == null) return default(T);
            if (typeof(T) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(value.GetType(), value);
            if (value is T) return (T)value;
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(AndroidJavaRuntime.ClassFind(className), null) { }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(m_type, null, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Result<T>(Invoke(m_type, null, methodName, args));
        }

        public T GetStatic<T>(string fieldName)
        {
            FieldInfo field = m_type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (field != null) return Result<T>(field.GetValue(null));
            PropertyInfo property = m_type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (property != null && property.CanRead) return Result<T>(property.GetValue(null));
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
        }
    }
}
