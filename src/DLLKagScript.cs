/*
 * Binds the native KAG scenario engine to delegate fields and declares the callback shapes that
 * native code calls back into. An engine is created over an existing TJS script handle and gets
 * its tag, label, replace and scenario-load callbacks. It loads a scenario from a file or from a
 * string and is then driven by repeated Exec calls while its line and label are read back. State
 * is saved through the serialize calls and restored with Deserialize. ConnectFunction must run
 * before any field is used.
 */
using System;
using System.Runtime.InteropServices;

//===============================================
//!< KAGスクリプトAPIクラス
//===============================================
public class DLLKagScript : DLLClass
{
    //===============================================
    //!< 構造体
    //===============================================
    public struct Data
    {
        /// <summary>
        /// Opaque native pointer, passed by ref to every engine call.
        /// </summary>
        public IntPtr object_pointer;
    };

    //コールバック
    public delegate bool KagCallBack(IntPtr tag_support_ptr);
    /// <summary>
    /// The raw basic_kagscript_ptr given to callbacks can be turned into an ID with
    /// GetUniqueIDFromBasicKagScriptPtr and compared with GetUniqueID of a Data, so one shared
    /// callback can tell engines apart.
    /// </summary>
    public delegate void OnLabelCallBack(IntPtr basic_kagscript_ptr, bool readed);
    /// <summary>
    /// The native side supplies dest with room for dest_size bytes; the handler writes its result
    /// there and must stay within dest_size.
    /// </summary>
    public delegate void ReplaceCallBack(IntPtr basic_kagscript_ptr, [In, MarshalAs(UnmanagedType.LPStr)] string filename, IntPtr dest, int dest_size);
    /// <summary>
    /// Both file and label names arrive as ANSI strings marshalled in, already converted to managed
    /// strings.
    /// </summary>
    public delegate void OnScenarioLoadCallBack(IntPtr basic_kagscript_ptr, [In, MarshalAs(UnmanagedType.LPStr)] string filename, [In, MarshalAs(UnmanagedType.LPStr)] string labelname);

    //関数デリゲート
    public struct DelegateType
    {
        /// <summary>
        /// The engine is built over a TJS script handle, so that handle must be created before this
        /// call.
        /// </summary>
        public delegate void DLL_KAG_Create(ref DLLTJSScript.Data tjs_script, ref Data data);
        public delegate void DLL_KAG_Delete(ref Data data);
        public delegate ulong DLL_KAG_GetUniqueID(ref Data data);
        public delegate ulong DLL_KAG_GetUniqueIDFromBasicKagScriptPtr(IntPtr basic_kagscript_ptr);
        /// <summary>
        /// A delegate handed to native code must stay referenced from managed code while native
        /// code may call it, or the garbage collector can reclaim it and leave a dangling function
        /// pointer.
        /// </summary>
        public delegate void DLL_KAG_SetOnLabelCallBack(ref Data data, OnLabelCallBack call_back);
        public delegate void DLL_KAG_SetReplaceFunction(ref Data data, ReplaceCallBack call_back);
        public delegate void DLL_KAG_SetOnScenarioLoadFunction(ref Data data, OnScenarioLoadCallBack call_back);
        public delegate ulong DLL_KAG_GetKey(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string tag_name);
        /// <summary>
        /// The same keep-alive rule holds for call_back; AddTag and GetKey both return a ulong for
        /// a tag name.
        /// </summary>
        public delegate ulong DLL_KAG_AddTag(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string tag_name, KagCallBack call_back);
        public delegate void DLL_KAG_RemoveTag(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string tag_name);
        public delegate void DLL_KAG_LoadScenario(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string file_name);
        /// <summary>
        /// Takes the scenario text itself rather than a file name, so no file system lookup is
        /// involved on the managed side.
        /// </summary>
        public delegate void DLL_KAG_LoadScenarioString(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string scenario_str);
        public delegate void DLL_KAG_GoToLabel(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string label_name);
        /// <summary>
        /// The misspelled name appears the same in the delegate type, the field and
        /// ConnectFunction, and must stay matched in all three.
        /// </summary>
        public delegate void DLL_KAG_ClearScnearioCache(ref Data data);
        public delegate void DLL_KAG_TextClear(ref Data data);
        /// <summary>
        /// Returns a bool; the sample program keeps calling it as long as it returns true.
        /// </summary>
        public delegate bool DLL_KAG_Exec(ref Data data);
        public delegate bool DLL_KAG_IsExecScenario(ref Data data);
        public delegate int DLL_KAG_GetCurrentLine(ref Data data);
        /// <summary>
        /// The caller allocates dest with dest_buff_size bytes, e.g. through Marshal.AllocHGlobal,
        /// and reads the label out of it after the call.
        /// </summary>
        public delegate void DLL_KAG_GetCurrentLabel(ref Data data, IntPtr dest, int dest_buff_size);
        public delegate void DLL_KAG_ClearCallStack(ref Data data);
        /// <summary>
        /// AddFinishFile and AddRecordLabel each have a Get counterpart that takes the same names
        /// and returns a bool.
        /// </summary>
        public delegate void DLL_KAG_AddFinishFile(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string file_name);
        public delegate bool DLL_KAG_GetFinishFile(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string file_name);
        public delegate void DLL_KAG_AddRecordLabel(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string file_name, [MarshalAs(UnmanagedType.LPStr)] string label_name);
        public delegate bool DLL_KAG_GetRecordLabel(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string file_name, [MarshalAs(UnmanagedType.LPStr)] string label_name);
        /// <summary>
        /// The returned handle is what GetSerializeDataSize, WriteSerializeData and
        /// ReleaseSerializeData take; the size is a uint, and WriteSerializeData takes its
        /// destination pointer first.
        /// </summary>
        public delegate IntPtr DLL_KAG_CreateSerializeData(ref Data data);
        public delegate uint DLL_KAG_GetSerializeDataSize(IntPtr serialize_data);
        public delegate void DLL_KAG_WriteSerializeData(IntPtr dest, IntPtr serialize_data);
        public delegate void DLL_KAG_ReleaseSerializeData(IntPtr serialize_data);
        /// <summary>
        /// Takes serialized data by raw pointer and applies it to an engine already held in data.
        /// </summary>
        public delegate void DLL_KAG_Deserialize(ref Data data, IntPtr serialize_data);
    };

    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLKagScript() { }

    //===============================================
    //!< 関数接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Each line hands dll to ConnectSupport with the matching delegate type; every field below
        // stays null until its line here has run.
        ConnectSupport<DelegateType.DLL_KAG_Create>(dll, out Create);
        ConnectSupport<DelegateType.DLL_KAG_Delete>(dll, out Delete);
        ConnectSupport<DelegateType.DLL_KAG_GetUniqueID>(dll, out GetUniqueID);
        ConnectSupport<DelegateType.DLL_KAG_GetUniqueIDFromBasicKagScriptPtr>(dll, out GetUniqueIDFromBasicKagScriptPtr);
        ConnectSupport<DelegateType.DLL_KAG_SetOnLabelCallBack>(dll, out SetOnLabelCallBack);
        ConnectSupport<DelegateType.DLL_KAG_SetReplaceFunction>(dll, out SetReplaceFunction);
        ConnectSupport<DelegateType.DLL_KAG_SetOnScenarioLoadFunction>(dll, out SetOnScenarioLoadFunction);
        ConnectSupport<DelegateType.DLL_KAG_GetKey>(dll, out GetKey);
        ConnectSupport<DelegateType.DLL_KAG_AddTag>(dll, out AddTag);
        ConnectSupport<DelegateType.DLL_KAG_RemoveTag>(dll, out RemoveTag);
        ConnectSupport<DelegateType.DLL_KAG_LoadScenario>(dll, out LoadScenario);
        ConnectSupport<DelegateType.DLL_KAG_LoadScenarioString>(dll, out LoadScenarioString);
        ConnectSupport<DelegateType.DLL_KAG_GoToLabel>(dll, out GoToLabel);
        ConnectSupport<DelegateType.DLL_KAG_ClearScnearioCache>(dll, out ClearScnearioCache);
        ConnectSupport<DelegateType.DLL_KAG_TextClear>(dll, out TextClear);
        ConnectSupport<DelegateType.DLL_KAG_Exec>(dll, out Exec);
        ConnectSupport<DelegateType.DLL_KAG_IsExecScenario>(dll, out IsExecScenario);
        ConnectSupport<DelegateType.DLL_KAG_GetCurrentLine>(dll, out GetCurrentLine);
        ConnectSupport<DelegateType.DLL_KAG_GetCurrentLabel>(dll, out GetCurrentLabel);
        ConnectSupport<DelegateType.DLL_KAG_ClearCallStack>(dll, out ClearCallStack);
        ConnectSupport<DelegateType.DLL_KAG_AddFinishFile>(dll, out AddFinishFile);
        ConnectSupport<DelegateType.DLL_KAG_GetFinishFile>(dll, out GetFinishFile);
        ConnectSupport<DelegateType.DLL_KAG_AddRecordLabel>(dll, out AddRecordLabel);
        ConnectSupport<DelegateType.DLL_KAG_GetRecordLabel>(dll, out GetRecordLabel);
        ConnectSupport<DelegateType.DLL_KAG_CreateSerializeData>(dll, out CreateSerializeData);
        ConnectSupport<DelegateType.DLL_KAG_GetSerializeDataSize>(dll, out GetSerializeDataSize);
        ConnectSupport<DelegateType.DLL_KAG_WriteSerializeData>(dll, out WriteSerializeData);
        ConnectSupport<DelegateType.DLL_KAG_ReleaseSerializeData>(dll, out ReleaseSerializeData);
        ConnectSupport<DelegateType.DLL_KAG_Deserialize>(dll, out Deserialize);
    }

    //===============================================
    //!< 関数
    //===============================================
    #region //関数

    public DelegateType.DLL_KAG_Create Create;
    /// <summary>
    /// Counterpart of Create; after it the Data pointer should not be passed to any other call.
    /// </summary>
    public DelegateType.DLL_KAG_Delete Delete;
    public DelegateType.DLL_KAG_GetUniqueID GetUniqueID;
    public DelegateType.DLL_KAG_GetUniqueIDFromBasicKagScriptPtr GetUniqueIDFromBasicKagScriptPtr;
    public DelegateType.DLL_KAG_SetOnLabelCallBack SetOnLabelCallBack;
    public DelegateType.DLL_KAG_SetReplaceFunction SetReplaceFunction;
    public DelegateType.DLL_KAG_SetOnScenarioLoadFunction SetOnScenarioLoadFunction;
    public DelegateType.DLL_KAG_GetKey GetKey;
    public DelegateType.DLL_KAG_AddTag AddTag;
    public DelegateType.DLL_KAG_RemoveTag RemoveTag;
    public DelegateType.DLL_KAG_LoadScenario LoadScenario;
    public DelegateType.DLL_KAG_LoadScenarioString LoadScenarioString;
    public DelegateType.DLL_KAG_GoToLabel GoToLabel;
    public DelegateType.DLL_KAG_ClearScnearioCache ClearScnearioCache;
    public DelegateType.DLL_KAG_TextClear TextClear;
    public DelegateType.DLL_KAG_Exec Exec;
    public DelegateType.DLL_KAG_IsExecScenario IsExecScenario;
    public DelegateType.DLL_KAG_GetCurrentLine GetCurrentLine;
    public DelegateType.DLL_KAG_GetCurrentLabel GetCurrentLabel;
    public DelegateType.DLL_KAG_ClearCallStack ClearCallStack;
    public DelegateType.DLL_KAG_AddFinishFile AddFinishFile;
    public DelegateType.DLL_KAG_GetFinishFile GetFinishFile;
    public DelegateType.DLL_KAG_AddRecordLabel AddRecordLabel;
    public DelegateType.DLL_KAG_GetRecordLabel GetRecordLabel;
    public DelegateType.DLL_KAG_CreateSerializeData CreateSerializeData;
    public DelegateType.DLL_KAG_GetSerializeDataSize GetSerializeDataSize;
    public DelegateType.DLL_KAG_WriteSerializeData WriteSerializeData;
    public DelegateType.DLL_KAG_ReleaseSerializeData ReleaseSerializeData;
    public DelegateType.DLL_KAG_Deserialize Deserialize;

    #endregion
}
