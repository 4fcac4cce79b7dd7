/*
 * Connects interpreted ILRuntime script code to Unity's RectMask2D, so that script calls to six of
 * its public members run through direct static redirects instead of reflection. Register finds
 * each member by its exact name and parameter types, maps it to a matching redirect, and also
 * registers an array factory. Each redirect reads its inputs off the interpreter's evaluation
 * stack from the top down: the last argument comes first and the instance comes last. It converts
 * each input with CheckCLRTypes, frees each slot, and calls the real member. If the member returns
 * a value, the redirect writes it into the lowest consumed slot, where the instance was.
 */
namespace ILRuntime.Runtime.Generated
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    internal class UnityEngine_UI_RectMask2D_Binding
    {
        public static unsafe void Register(ILRuntime.Runtime.Enviorment.AppDomain app)
        {
            // DeclaredOnly limits the lookup to members that RectMask2D itself declares, so
            // members it only inherits are not matched. Instance and Static together let one set
            // of flags serve every lookup below.
            BindingFlags flag = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            MethodBase method;
            Type[] args;
            Type type = typeof(UnityEngine.UI.RectMask2D);
            args = new Type[] { };
            // Property getters are looked up by their compiled accessor names, get_canvasRect and
            // get_rectTransform. The empty args array selects the parameterless overload.
            method = type.GetMethod("get_canvasRect", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, get_canvasRect_0);
            args = new Type[] { };
            method = type.GetMethod("get_rectTransform", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, get_rectTransform_1);
            args = new Type[] { typeof(UnityEngine.Vector2), typeof(UnityEngine.Camera) };
            method = type.GetMethod("IsRaycastLocationValid", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, IsRaycastLocationValid_2);
            args = new Type[] { };
            method = type.GetMethod("PerformClipping", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, PerformClipping_3);
            args = new Type[] { typeof(UnityEngine.UI.IClippable) };
            method = type.GetMethod("AddClippable", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, AddClippable_4);
            args = new Type[] { typeof(UnityEngine.UI.IClippable) };
            method = type.GetMethod("RemoveClippable", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, RemoveClippable_5);


            // Lets the interpreter create native RectMask2D arrays of a requested length s. For
            // example, s = 4 yields a four-element array.
            app.RegisterCLRCreateArrayInstance(type, s => new UnityEngine.UI.RectMask2D[s]);
        }

        /// <summary>
        /// An instance getter has one input, the instance at esp-1, so the result overwrites that
        /// same slot.
        /// </summary>
        private static unsafe ILRuntime.Runtime.Stack.StackObject* get_canvasRect_0(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, System.Collections.Generic.IList<object> __mStack, ILRuntime.CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            // __ret points to the lowest stack slot the call consumes. With only the instance as
            // input, that is esp-1.
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            // ToObject reads the value held in the slot, using __mStack for object references.
            // CheckCLRTypes then converts it to the requested CLR type before the cast.
            var __this = (UnityEngine.UI.RectMask2D)ILRuntime.CLR.Utils.Extensions.CheckCLRTypes(typeof(UnityEngine.UI.RectMask2D), ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            // The slot is freed after its value has been copied into __this and before PushObject
            // overwrites it with the result.
            __intp.Free(ptr_of_this_method);


            var result_of_this_method = __this.canvasRect;

            // PushObject stores the property value in the __ret slot and returns the pointer just
            // past it, which becomes the new stack top.
            return ILRuntime.Runtime.Intepreter.ILIntepreter.PushObject(__ret, __mStack, result_of_this_method);
        }

        /// <summary>
        /// Uses the same one-slot layout as get_canvasRect_0, but returns the rectTransform
        /// property instead.
        /// </summary>
        private static unsafe ILRuntime.Runtime.Stack.StackObject* get_rectTransform_1(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, System.Collections.Generic.IList<object> __mStack, ILRuntime.CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            var __this = (UnityEngine.UI.RectMask2D)ILRuntime.CLR.Utils.Extensions.CheckCLRTypes(typeof(UnityEngine.UI.RectMask2D), ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);


            var result_of_this_method = __this.rectTransform;

            return ILRuntime.Runtime.Intepreter.ILIntepreter.PushObject(__ret, __mStack, result_of_this_method);
        }

        /// <summary>
        /// There are three inputs: the instance at esp-3, sp at esp-2 and eventCamera at esp-1.
        /// They are read in reverse order, so the instance is taken last.
        /// </summary>
        private static unsafe ILRuntime.Runtime.Stack.StackObject* IsRaycastLocationValid_2(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, System.Collections.Generic.IList<object> __mStack, ILRuntime.CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 3);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            UnityEngine.Camera @eventCamera = (UnityEngine.Camera)ILRuntime.CLR.Utils.Extensions.CheckCLRTypes(typeof(UnityEngine.Camera), ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 2);
            // Vector2 is a value type, so this cast from object unboxes the converted value.
            UnityEngine.Vector2 @sp = (UnityEngine.Vector2)ILRuntime.CLR.Utils.Extensions.CheckCLRTypes(typeof(UnityEngine.Vector2), ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 3);
            var __this = (UnityEngine.UI.RectMask2D)ILRuntime.CLR.Utils.Extensions.CheckCLRTypes(typeof(UnityEngine.UI.RectMask2D), ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);


            var result_of_this_method = __this.IsRaycastLocationValid(@sp, @eventCamera);

            // A bool result is stored directly as an Integer-typed slot rather than pushed as an
            // object: 1 for true, 0 for false.
            __ret->ObjectType = ILRuntime.Runtime.Stack.ObjectTypes.Integer;
            __ret->Value = result_of_this_method ? 1 : 0;
            // Returns the slot after the result. Example: three inputs end just below esp, so
            // __ret = esp-3 and the new stack top is esp-2. The call consumed three slots and left
            // one.
            return __ret + 1;
        }

        /// <summary>
        /// A void method with only the instance as input, so the one slot at esp-1 is consumed and
        /// nothing is written back.
        /// </summary>
        private static unsafe ILRuntime.Runtime.Stack.StackObject* PerformClipping_3(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, System.Collections.Generic.IList<object> __mStack, ILRuntime.CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            var __this = (UnityEngine.UI.RectMask2D)ILRuntime.CLR.Utils.Extensions.CheckCLRTypes(typeof(UnityEngine.UI.RectMask2D), ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);


            __this.PerformClipping();

            // Returning __ret unchanged drops the instance slot and pushes nothing, because
            // PerformClipping has no return value.
            return __ret;
        }

        /// <summary>
        /// There are two inputs: the instance at esp-2 and clippable at esp-1. The clippable is
        /// read first because it sits on top.
        /// </summary>
        private static unsafe ILRuntime.Runtime.Stack.StackObject* AddClippable_4(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, System.Collections.Generic.IList<object> __mStack, ILRuntime.CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 2);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            // The clippable argument is typed as the IClippable interface, so CheckCLRTypes must
            // produce an object that implements it before the cast succeeds.
            UnityEngine.UI.IClippable @clippable = (UnityEngine.UI.IClippable)ILRuntime.CLR.Utils.Extensions.CheckCLRTypes(typeof(UnityEngine.UI.IClippable), ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 2);
            var __this = (UnityEngine.UI.RectMask2D)ILRuntime.CLR.Utils.Extensions.CheckCLRTypes(typeof(UnityEngine.UI.RectMask2D), ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);


            __this.AddClippable(@clippable);

            // Returning __ret = esp-2 pops both the instance and the argument, leaving no result
            // on the stack.
            return __ret;
        }

        /// <summary>
        /// Mirrors AddClippable_4 with the same two-slot layout and stack effect, but calls
        /// RemoveClippable.
        /// </summary>
        private static unsafe ILRuntime.Runtime.Stack.StackObject* RemoveClippable_5(ILRuntime.Runtime.Intepreter.ILIntepreter __intp, ILRuntime.Runtime.Stack.StackObject* __esp, System.Collections.Generic.IList<object> __mStack, ILRuntime.CLR.Method.CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            ILRuntime.Runtime.Stack.StackObject* ptr_of_this_method;
            ILRuntime.Runtime.Stack.StackObject* __ret = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 2);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 1);
            UnityEngine.UI.IClippable @clippable = (UnityEngine.UI.IClippable)ILRuntime.CLR.Utils.Extensions.CheckCLRTypes(typeof(UnityEngine.UI.IClippable), ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);

            ptr_of_this_method = ILRuntime.Runtime.Intepreter.ILIntepreter.Minus(__esp, 2);
            var __this = (UnityEngine.UI.RectMask2D)ILRuntime.CLR.Utils.Extensions.CheckCLRTypes(typeof(UnityEngine.UI.RectMask2D), ILRuntime.Runtime.Stack.StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);


            __this.RemoveClippable(@clippable);

            return __ret;
        }


    }
}
