/*
 * Binds the native TJS script engine. A script is created over a file system handle and can expose
 * managed functions to scripts by name through FunctionCallBack. It runs code from a string or
 * from a DLLFile.Data, writing the outcome to a raw variant pointer. ConnectFunction must run
 * before any field is used.
 */
using System;
using System.Runtime.InteropServices;

//===============================================
//!< TJSスクリプトAPIクラス
//===============================================
public class DLLTJSScript : DLLClass
{
    //===============================================
    //!< 構造体
    //===============================================
    public struct Data
    {
        /// <summary>
        /// Opaque native pointer; KAG engines are created over this same Data.
        /// </summary>
        public IntPtr object_pointer;
    };

    //コールバック
    public delegate void FunctionCallBack(IntPtr param_access_ptr, IntPtr result);

    //関数デリゲート
    public struct DelegateType
    {
        /// <summary>
        /// The file system Data must exist before the script is created.
        /// </summary>
        public delegate void DLL_TJS_Script_Create(ref DLLFileSystem.Data file_system, ref Data data);
        public delegate void DLL_TJS_Script_Delete(ref Data data);
        /// <summary>
        /// The callback delegate must stay referenced from managed code while scripts may call it,
        /// or the garbage collector can reclaim it.
        /// </summary>
        public delegate ulong DLL_TJS_Script_AddMemberFunction(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string function_name, FunctionCallBack call_back);
        /// <summary>
        /// result is a raw pointer, not a DLLTJSVariant.Data; ExecScript and EvalScript take a
        /// string, while ExecScriptFile takes an opened file.
        /// </summary>
        public delegate void DLL_TJS_Script_ExecScript(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string exec_str, IntPtr result);
        public delegate void DLL_TJS_Script_ExecScriptFile(ref Data data, ref DLLFile.Data file, IntPtr result);
        public delegate void DLL_TJS_Script_EvalScript(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string eval_str, IntPtr result);
        /// <summary>
        /// Returns a ulong for this script handle.
        /// </summary>
        public delegate ulong DLL_TJS_Script_GetUniqueID(ref Data data);
    };

    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLTJSScript() { }

    //===============================================
    //!< 関数接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Each line hands dll to ConnectSupport and receives one field through out; fields stay
        // null until this runs.
        ConnectSupport<DelegateType.DLL_TJS_Script_Create>(dll, out Create);
        ConnectSupport<DelegateType.DLL_TJS_Script_Delete>(dll, out Delete);
        ConnectSupport<DelegateType.DLL_TJS_Script_AddMemberFunction>(dll, out AddMemberFunction);
        ConnectSupport<DelegateType.DLL_TJS_Script_ExecScript>(dll, out ExecScript);
        ConnectSupport<DelegateType.DLL_TJS_Script_ExecScriptFile>(dll, out ExecScriptFile);
        ConnectSupport<DelegateType.DLL_TJS_Script_EvalScript>(dll, out EvalScript);
        ConnectSupport<DelegateType.DLL_TJS_Script_GetUniqueID>(dll, out GetUniqueID);
    }

    //===============================================
    //!< 関数
    //===============================================
    #region //関数

    public DelegateType.DLL_TJS_Script_Create Create;
    public DelegateType.DLL_TJS_Script_Delete Delete;
    public DelegateType.DLL_TJS_Script_AddMemberFunction AddMemberFunction;
    public DelegateType.DLL_TJS_Script_ExecScript ExecScript;
    public DelegateType.DLL_TJS_Script_ExecScriptFile ExecScriptFile;
    public DelegateType.DLL_TJS_Script_EvalScript EvalScript;
    public DelegateType.DLL_TJS_Script_GetUniqueID GetUniqueID;

    #endregion
}
