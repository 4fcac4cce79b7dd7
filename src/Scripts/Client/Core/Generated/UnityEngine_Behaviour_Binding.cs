/*
 * Lets interpreted code assign Behaviour.enabled through a native handler rather than reflection.
 * Register finds the set_enabled(bool) accessor and pairs it with set_enabled_0. The handler reads
 * the bool and the target instance off the interpreter stack, frees the instance slot and assigns
 * the property.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.Utils;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using ILRuntime.Runtime;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.Runtime.Generated
{
    internal class UnityEngine_Behaviour_Binding
    {
        public static unsafe void Register(AppDomain app)
        {
            BindingFlags flag = (BindingFlags)(BindingFlags.Public | 
              BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);

            MethodBase method;
            Type type = typeof(global::UnityEngine.Behaviour);
            method = type.GetMethod("set_enabled", flag, null,
                new Type[] { typeof(global::System.Boolean) }, null);

            app.RegisterCLRMethodRedirection(method, set_enabled_0);
        }

        static unsafe StackObject* set_enabled_0(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            var app = __intp.AppDomain;
            // Two slots are consumed, the instance at esp-2 and the value at esp-1. The setter
            // returns nothing, so the new stack top is esp-2, dropping both.
            var __ret = __esp - 2;
            StackObject* ptr_of_this_method;
            ptr_of_this_method = __esp - 1;
            // The bool is stored as an integer Value. Only 1 reads as true, so 0 gives false.
            global::System.Boolean @value = ptr_of_this_method->Value == 1;
            ptr_of_this_method = __esp - 2;
            global::UnityEngine.Behaviour instance_of_this_method = (global::UnityEngine.Behaviour)typeof(global::UnityEngine.Behaviour).CheckCLRTypes(StackObject.ToObject(ptr_of_this_method, app, __mStack));
            // The slot is freed before the assignment runs.
            __intp.Free(ptr_of_this_method);

            instance_of_this_method.enabled = @value;

            return __ret;
        }
    }
}
