/*
 * Lets interpreted ILRuntime code call GetAwaiter on a Task<string> through a direct native
 * handler instead of a reflection call. Register looks up the public parameterless overload and
 * hands it to the AppDomain paired with GetAwaiter_0. The handler reads the task from the
 * interpreter stack, calls GetAwaiter and pushes the awaiter into the slot the task occupied.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.Utils;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using ILRuntime.Runtime;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.Runtime.Generated
{
    internal class System_Threading_Tasks_Task_1_String_Binding
    {
        public static unsafe void Register(AppDomain app)
        {
            // DeclaredOnly restricts the lookup to members declared on Task<string> itself, where
            // its own GetAwaiter is defined.
            BindingFlags flag = (BindingFlags)(BindingFlags.Public | 
              BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);

            MethodBase method;
            Type type = typeof(global::System.Threading.Tasks.Task<global::System.String>);
            method = type.GetMethod("GetAwaiter", flag, null,
                new Type[] { }, null);

            app.RegisterCLRMethodRedirection(method, GetAwaiter_0);
        }

        static unsafe StackObject* GetAwaiter_0(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            var app = __intp.AppDomain;
            // The only argument, the task, sits at esp-1, so the result is written back into that
            // same slot.
            var __ret = __esp - 1;
            StackObject* ptr_of_this_method = __esp - 1;
            global::System.Threading.Tasks.Task<global::System.String> @instance = (global::System.Threading.Tasks.Task<global::System.String>)typeof(global::System.Threading.Tasks.Task<global::System.String>).CheckCLRTypes(StackObject.ToObject(ptr_of_this_method, app, __mStack));
            // The slot is freed before the result is pushed into it.
            __intp.Free(ptr_of_this_method);

            var result_of_this_method = @instance.GetAwaiter();

            return ILIntepreter.PushObject(__ret, __mStack, result_of_this_method);
        }
    }
}
