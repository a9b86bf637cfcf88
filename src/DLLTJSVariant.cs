/*
 * Binds native TJS variant values. A variant is created into Data and can be read as an integer,
 * float or string, or set from the same three types. It can also be queried for its type code,
 * cleared, pointed at another variant through Reference, and then deleted. Its pointer field is
 * named object_ptr, not object_pointer as in the other Data structs.
 */
using System;
using System.Runtime.InteropServices;

//===============================================
//!< TJSバリアントAPIクラス
//===============================================
public class DLLTJSVariant : DLLClass
{
    //===============================================
    //!< 構造体
    //===============================================
    public struct Data
    {
        /// <summary>
        /// Opaque native pointer to the variant, filled through Create or by the caller.
        /// </summary>
        public IntPtr object_ptr;
    };

    //関数デリゲート
    public struct DelegateType
    {
        public delegate void DLL_TJS_Variant_Create(ref Data data);
        public delegate void DLL_TJS_Variant_Delete(ref Data data);
        /// <summary>
        /// Takes the other variant as a raw pointer, the same kind of IntPtr that the TJS script
        /// calls use for results.
        /// </summary>
        public delegate void DLL_TJS_Variant_Reference(ref Data data, IntPtr tjs_variant_ptr);
        public delegate void DLL_TJS_Variant_Clear(ref Data data);
        public delegate int DLL_TJS_Variant_AsInteger(ref Data data);
        /// <summary>
        /// Reals cross as float here, so only about seven significant digits survive.
        /// </summary>
        public delegate float DLL_TJS_Variant_AsReal(ref Data data);
        /// <summary>
        /// The caller allocates dest with dest_buff_size bytes and reads the text from it
        /// afterwards; the buffer size bounds what can come back.
        /// </summary>
        public delegate void DLL_TJS_Variant_AsString(ref Data data, IntPtr dest, int dest_buff_size);
        public delegate void DLL_TJS_Variant_SetInteger(ref Data data, int value);
        public delegate void DLL_TJS_Variant_SetReal(ref Data data, float value);
        public delegate void DLL_TJS_Variant_SetString(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string value);
        /// <summary>
        /// Returns the type as a plain int code.
        /// </summary>
        public delegate int DLL_TJS_Variant_GetTJSType(ref Data data);
    };

    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLTJSVariant() { }

    //===============================================
    //!< 関数接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Each line hands dll to ConnectSupport and receives one field through out; fields stay
        // null until this runs.
        ConnectSupport<DelegateType.DLL_TJS_Variant_Create>(dll, out Create);
        ConnectSupport<DelegateType.DLL_TJS_Variant_Delete>(dll, out Delete);
        ConnectSupport<DelegateType.DLL_TJS_Variant_Reference>(dll, out Reference);
        ConnectSupport<DelegateType.DLL_TJS_Variant_Clear>(dll, out Clear);
        ConnectSupport<DelegateType.DLL_TJS_Variant_AsInteger>(dll, out AsInteger);
        ConnectSupport<DelegateType.DLL_TJS_Variant_AsReal>(dll, out AsReal);
        ConnectSupport<DelegateType.DLL_TJS_Variant_AsString>(dll, out AsString);
        ConnectSupport<DelegateType.DLL_TJS_Variant_SetInteger>(dll, out SetInteger);
        ConnectSupport<DelegateType.DLL_TJS_Variant_SetReal>(dll, out SetReal);
        ConnectSupport<DelegateType.DLL_TJS_Variant_SetString>(dll, out SetString);
        ConnectSupport<DelegateType.DLL_TJS_Variant_GetTJSType>(dll, out GetTJSType);
    }

    //===============================================
    //!< 関数
    //===============================================
    #region //関数

    public DelegateType.DLL_TJS_Variant_Create Create;
    public DelegateType.DLL_TJS_Variant_Delete Delete;
    public DelegateType.DLL_TJS_Variant_Reference Reference;
    public DelegateType.DLL_TJS_Variant_Clear Clear;
    public DelegateType.DLL_TJS_Variant_AsInteger AsInteger;
    public DelegateType.DLL_TJS_Variant_AsReal AsReal;
    public DelegateType.DLL_TJS_Variant_AsString AsString;
    public DelegateType.DLL_TJS_Variant_SetInteger SetInteger;
    public DelegateType.DLL_TJS_Variant_SetReal SetReal;
    public DelegateType.DLL_TJS_Variant_SetString SetString;
    public DelegateType.DLL_TJS_Variant_GetTJSType GetTJSType;

    #endregion
}
