using System.Collections.Generic;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using UnityEngine.UI;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.Runtime.Generated
{
    // The float size properties that UnityEngine_UI_LayoutElement_Binding.Register redirects (get_/set_ minWidth ... flexibleHeight).
    internal partial class UnityEngine_UI_LayoutElement_Binding
    {
        private static unsafe StackObject* get_minWidth_4(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 1);
            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 1);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            float result = instance.minWidth;

            ret->ObjectType = ObjectTypes.Float;
            *(float*)&ret->Value = result;
            return ret + 1;
        }

        private static unsafe StackObject* set_minWidth_5(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptrOfValue = ILIntepreter.Minus(__esp, 1);
            float value = *(float*)&ptrOfValue->Value;

            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 2);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            instance.minWidth = value;
            return ret;
        }

        private static unsafe StackObject* get_minHeight_6(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 1);
            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 1);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            float result = instance.minHeight;

            ret->ObjectType = ObjectTypes.Float;
            *(float*)&ret->Value = result;
            return ret + 1;
        }

        private static unsafe StackObject* set_minHeight_7(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptrOfValue = ILIntepreter.Minus(__esp, 1);
            float value = *(float*)&ptrOfValue->Value;

            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 2);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            instance.minHeight = value;
            return ret;
        }

        private static unsafe StackObject* get_preferredWidth_8(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 1);
            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 1);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            float result = instance.preferredWidth;

            ret->ObjectType = ObjectTypes.Float;
            *(float*)&ret->Value = result;
            return ret + 1;
        }

        private static unsafe StackObject* set_preferredWidth_9(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptrOfValue = ILIntepreter.Minus(__esp, 1);
            float value = *(float*)&ptrOfValue->Value;

            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 2);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            instance.preferredWidth = value;
            return ret;
        }

        private static unsafe StackObject* get_preferredHeight_10(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 1);
            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 1);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            float result = instance.preferredHeight;

            ret->ObjectType = ObjectTypes.Float;
            *(float*)&ret->Value = result;
            return ret + 1;
        }

        private static unsafe StackObject* set_preferredHeight_11(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptrOfValue = ILIntepreter.Minus(__esp, 1);
            float value = *(float*)&ptrOfValue->Value;

            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 2);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            instance.preferredHeight = value;
            return ret;
        }

        private static unsafe StackObject* get_flexibleWidth_12(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 1);
            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 1);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            float result = instance.flexibleWidth;

            ret->ObjectType = ObjectTypes.Float;
            *(float*)&ret->Value = result;
            return ret + 1;
        }

        private static unsafe StackObject* set_flexibleWidth_13(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptrOfValue = ILIntepreter.Minus(__esp, 1);
            float value = *(float*)&ptrOfValue->Value;

            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 2);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            instance.flexibleWidth = value;
            return ret;
        }

        private static unsafe StackObject* get_flexibleHeight_14(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 1);
            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 1);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            float result = instance.flexibleHeight;

            ret->ObjectType = ObjectTypes.Float;
            *(float*)&ret->Value = result;
            return ret + 1;
        }

        private static unsafe StackObject* set_flexibleHeight_15(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            AppDomain domain = __intp.AppDomain;
            StackObject* ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptrOfValue = ILIntepreter.Minus(__esp, 1);
            float value = *(float*)&ptrOfValue->Value;

            StackObject* ptrOfThis = ILIntepreter.Minus(__esp, 2);
            LayoutElement instance = PopInstance(ptrOfThis, domain, __mStack, __intp);

            instance.flexibleHeight = value;
            return ret;
        }
    }
}
