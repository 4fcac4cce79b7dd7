// Stand-in for ILRuntime (the IL interpreter for hot-fix code), as the generated CLR bindings use it:
// an AppDomain that keeps the registered method redirections and array makers, an interpreter stack of
// StackObjects whose object values live in a managed list, and the helpers the bindings call to read
// and push values. No IL is interpreted here; Invoke runs a registered redirection on given arguments.
using System;
using System.Collections.Generic;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;

namespace ILRuntime.Runtime.Stack
{
    public enum ObjectTypes
    {
        Null, Integer, Long, Float, Double, StackObjectReference, StaticFieldReference, ValueTypeObjectReference,
        ValueTypeDescriptor, Object, FieldReference, ArrayReference
    }

    /// <summary>One slot of the interpreter stack: a number held in Value/ValueLow, or an index into the managed stack.</summary>
    public struct StackObject
    {
        public ObjectTypes ObjectType;
        public int Value;
        public int ValueLow;

        /// <summary>The value the slot holds, with objects read from the managed stack.</summary>
        public static unsafe object ToObject(StackObject* esp, Enviorment.AppDomain appdomain, IList<object> mStack)
        {
            switch (esp->ObjectType)
            {
                case ObjectTypes.Integer: return esp->Value;
                case ObjectTypes.Long: return ((long)esp->Value << 32) | (uint)esp->ValueLow;
                case ObjectTypes.Float: return *(float*)&esp->Value;
                case ObjectTypes.Double: { long bits = ((long)esp->Value << 32) | (uint)esp->ValueLow; return BitConverter.Int64BitsToDouble(bits); }
                case ObjectTypes.Object: return mStack[esp->Value];
                default: return null;
            }
        }
    }
}

namespace ILRuntime.CLR.Method
{
    /// <summary>A method of the host (CLR) program as the interpreter sees it.</summary>
    public class CLRMethod
    {
        public CLRMethod(MethodBase method) { MethodInfo = method; }
        public MethodBase MethodInfo { get; private set; }
        public string Name { get { return MethodInfo.Name; } }
        public bool IsStatic { get { return MethodInfo.IsStatic; } }
    }
}

namespace ILRuntime.CLR.Utils
{
    public static class Extensions
    {
        /// <summary>The interpreter's value as the CLR type wants it (ints back to bool, char, enums and the small integers).</summary>
        public static object CheckCLRTypes(this Type pt, object obj)
        {
            if (obj == null || pt == null || pt.IsInstanceOfType(obj)) return obj;
            if (pt.IsEnum) return Enum.ToObject(pt, obj);
            if (pt == typeof(bool)) return Convert.ToInt32(obj) != 0;
            if (pt == typeof(char)) return (char)Convert.ToInt32(obj);
            if (pt.IsPrimitive) return Convert.ChangeType(obj, pt);
            return obj;
        }
    }
}

namespace ILRuntime.Runtime.Enviorment
{
    public unsafe delegate StackObject* CLRRedirectionDelegate(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj);
    public delegate object CLRCreateArrayInstanceDelegate(int size);

    public class AppDomain
    {
        readonly Dictionary<MethodBase, CLRRedirectionDelegate> m_Redirections = new Dictionary<MethodBase, CLRRedirectionDelegate>();
        readonly Dictionary<Type, CLRCreateArrayInstanceDelegate> m_ArrayMakers = new Dictionary<Type, CLRCreateArrayInstanceDelegate>();

        /// <summary>Runs the handler instead of the method when interpreted code calls it (a null method is skipped).</summary>
        public void RegisterCLRMethodRedirection(MethodBase mi, CLRRedirectionDelegate func)
        {
            if (mi != null && func != null) m_Redirections[mi] = func;
        }

        public void RegisterCLRCreateArrayInstance(Type t, CLRCreateArrayInstanceDelegate createArray)
        {
            if (t != null && createArray != null) m_ArrayMakers[t] = createArray;
        }

        /// <summary>Calls the redirection registered for the method with `instance` (for an instance method) then the arguments; returns its result.</summary>
        public unsafe object Invoke(MethodBase method, object instance, params object[] args)
        {
            CLRRedirectionDelegate handler;
            if (!m_Redirections.TryGetValue(method, out handler)) throw new KeyNotFoundException("No redirection registered for " + method);
            var intp = new ILIntepreter(this);
            var mStack = new List<object>();
            StackObject* stack = stackalloc StackObject[args.Length + 2];
            StackObject* esp = stack;
            if (!method.IsStatic) esp = ILIntepreter.PushObject(esp, mStack, instance, true);
            foreach (object arg in args) esp = ILIntepreter.PushObject(esp, mStack, arg, true);
            StackObject* ret = handler(intp, esp, mStack, new CLRMethod(method), false);
            return ret > stack ? StackObject.ToObject(ret - 1, this, mStack) : null;
        }
    }
}

namespace ILRuntime.Runtime.Intepreter
{
    public class ILIntepreter
    {
        readonly Enviorment.AppDomain m_Domain;
        public ILIntepreter(Enviorment.AppDomain domain) { m_Domain = domain; }

        public Enviorment.AppDomain AppDomain { get { return m_Domain; } }

        public static unsafe StackObject* Minus(StackObject* a, int b) { return a - b; }

        /// <summary>Empties the slot (its object, if any, stays in the managed stack until the call ends).</summary>
        public unsafe void Free(StackObject* esp)
        {
            esp->ObjectType = ObjectTypes.Null;
            esp->Value = 0;
            esp->ValueLow = 0;
        }

        /// <summary>Writes obj to the slot at esp (numbers in place, objects into the managed stack); returns the next slot.</summary>
        public static unsafe StackObject* PushObject(StackObject* esp, IList<object> mStack, object obj, bool isBox = false)
        {
            if (obj == null) { esp->ObjectType = ObjectTypes.Null; esp->Value = -1; esp->ValueLow = 0; return esp + 1; }
            if (obj is bool) { esp->ObjectType = ObjectTypes.Integer; esp->Value = (bool)obj ? 1 : 0; }
            else if (obj is int || obj is short || obj is ushort || obj is byte || obj is sbyte || obj is char || (obj is Enum && !isBox))
            { esp->ObjectType = ObjectTypes.Integer; esp->Value = Convert.ToInt32(obj); }
            else if (obj is float) { esp->ObjectType = ObjectTypes.Float; float f = (float)obj; esp->Value = *(int*)&f; }
            else if (obj is long || obj is uint || obj is ulong || obj is double)
            {
                long bits = obj is double ? BitConverter.DoubleToInt64Bits((double)obj) : obj is ulong ? unchecked((long)(ulong)obj) : Convert.ToInt64(obj);
                esp->ObjectType = obj is double ? ObjectTypes.Double : ObjectTypes.Long;
                esp->Value = (int)(bits >> 32);
                esp->ValueLow = (int)bits;
            }
            else
            {
                esp->ObjectType = ObjectTypes.Object;
                esp->Value = mStack.Count;
                mStack.Add(obj);
            }
            return esp + 1;
        }
    }
}
