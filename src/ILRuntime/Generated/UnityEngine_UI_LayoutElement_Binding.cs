/*
 * Exposes selected members of Unity's LayoutElement to interpreted code by registering native
 * handlers that ILRuntime calls in place of reflection. Register matches each named method by its
 * exact parameter types and ties it to a handler. It also registers a factory for LayoutElement
 * arrays. Each handler finds its receiver and arguments just below the interpreter's stack pointer
 * and unboxes the receiver through PopInstance. It runs the real member, then returns the new
 * stack top: one slot above the base if a result was written there, or the base itself otherwise.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.Utils;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using UnityEngine.UI;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.Runtime.Generated
{
    internal partial class UnityEngine_UI_LayoutElement_Binding
    {
        public static unsafe void Register(AppDomain app)
        {
            // DeclaredOnly limits lookups to members declared on LayoutElement itself, so
            // inherited members with the same name and signature are not matched.
            BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
            Type type = typeof(LayoutElement);
            Type[] noArgs = new Type[0];
            Type[] boolArg = new Type[] { typeof(bool) };
            Type[] floatArg = new Type[] { typeof(float) };
            Type[] intArg = new Type[] { typeof(int) };

            // Resolves an overload by exact parameter types. For example, set_minWidth is only
            // found when asked for with a single float parameter.
            void Redirect(string methodName, Type[] args, CLRRedirectionDelegate handler)
            {
                MethodBase method = type.GetMethod(methodName, flags, null, args, null);
                app.RegisterCLRMethodRedirection(method, handler);
            }

            Redirect("get_ignoreLayout", noArgs, get_ignoreLayout_0);
            Redirect("set_ignoreLayout", boolArg, set_ignoreLayout_1);
            Redirect("CalculateLayoutInputHorizontal", noArgs, CalculateLayoutInputHorizontal_2);
            Redirect("CalculateLayoutInputVertical", noArgs, CalculateLayoutInputVertical_3);
            Redirect("get_minWidth", noArgs, get_minWidth_4);
            Redirect("set_minWidth", floatArg, set_minWidth_5);
            Redirect("get_minHeight", noArgs, get_minHeight_6);
            Redirect("set_minHeight", floatArg, set_minHeight_7);
            Redirect("get_preferredWidth", noArgs, get_preferredWidth_8);
            Redirect("set_preferredWidth", floatArg, set_preferredWidth_9);
            Redirect("get_preferredHeight", noArgs, get_preferredHeight_10);
            Redirect("set_preferredHeight", floatArg, set_preferredHeight_11);
            Redirect("get_flexibleWidth", noArgs, get_flexibleWidth_12);
            Redirect("set_flexibleWidth", floatArg, set_flexibleWidth_13);
            Redirect("get_flexibleHeight", noArgs, get_flexibleHeight_14);
            Redirect("set_flexibleHeight", floatArg, set_flexibleHeight_15);
            Redirect("get_layoutPriority", noArgs, get_layoutPriority_16);
            Redirect("set_layoutPriority", intArg, set_layoutPriority_17);

            // Lets interpreted code allocate typed LayoutElement arrays, such as new
            // LayoutElement[4], directly instead of through reflection.
            app.RegisterCLRCreateArrayInstance(type, size => new LayoutElement[size]);
        }

        /// <summary>
        /// Turns the stack slot into a CLR object, casts it to LayoutElement and then frees the
        /// slot. Callers must therefore read anything they need from that slot first.
        /// </summary>
        private static unsafe LayoutElement PopInstance(StackObject* ptr, AppDomain domain, IList<object> __mStack, ILIntepreter __intp)
        {
            LayoutElement instance = (LayoutElement)Extensions.CheckCLRTypes(typeof(LayoutElement), StackObject.ToObject(ptr, domain, __mStack));
            __intp.Free(ptr);
            return instance;
        }

        private static unsafe StackObject* get_ignoreLayout_0(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            // ret and ptrOfThis point at the same slot, so the receiver's slot is reused to hold
            // the return value.
            StackObject* ret = ILIntepreter.Minus(__esp, 1);
            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 1);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            bool result = instance.ignoreLayout;

            // Booleans travel on the interpreter stack as integers, so true is written as 1 and
            // false as 0.
            ret->ObjectType = ObjectTypes.Integer;
            ret->Value = result ? 1 : 0;
            // Returning one past ret leaves exactly one value, the result, on the stack for the
            // caller.
            return ret + 1;
        }

        private static unsafe StackObject* set_ignoreLayout_1(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            // The setter consumes two slots: the receiver at esp-2 and the value at esp-1.
            // Returning esp-2 pops both and pushes nothing.
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptrOfValue = ILIntepreter.Minus(__esp, 1);
            // Only an integer value of exactly 1 counts as true. Any other value, such as 2, sets
            // ignoreLayout to false.
            bool value = ptrOfValue->Value == 1;

            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 2);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            instance.ignoreLayout = value;
            return ret;
        }

        private static unsafe StackObject* CalculateLayoutInputHorizontal_2(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            // For a void instance method only the receiver sits on the stack. Returning esp-1 pops
            // it and leaves no result.
            StackObject* ret = ILIntepreter.Minus(__esp, 1);
            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 1);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            instance.CalculateLayoutInputHorizontal();
            return ret;
        }

        private static unsafe StackObject* CalculateLayoutInputVertical_3(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            // As in the horizontal case, the single receiver slot is consumed and nothing is
            // pushed.
            StackObject* ret = ILIntepreter.Minus(__esp, 1);
            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 1);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            instance.CalculateLayoutInputVertical();
            return ret;
        }

        private static unsafe StackObject* get_layoutPriority_16(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 1);
            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 1);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            int result = instance.layoutPriority;

            ret->ObjectType = ObjectTypes.Integer;
            // The int is stored unchanged in the slot's Value, tagged as Integer so the
            // interpreter reads it back as an int.
            ret->Value = result;
            return ret + 1;
        }

        private static unsafe StackObject* set_layoutPriority_17(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptrOfValue = ILIntepreter.Minus(__esp, 1);
            // The value is read before PopInstance frees the receiver slot beneath it, keeping the
            // same order as the other setters.
            int value = ptrOfValue->Value;

            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 2);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            // The assignment goes through LayoutElement's own property setter, so whatever that
            // setter does also runs for interpreted callers.
            instance.layoutPriority = value;
            return ret;
        }
    }
}
