/*
 * Binds three native functions for a plugin data object: create it from a file system pointer,
 * check it for a given type, and delete it. The file system is passed as a raw IntPtr, such as the
 * object_pointer of a DLLFileSystem.Data, not by ref.
 */
using System;

//===============================================
//!< プラグインデータAPIクラス
//===============================================
public class DLLPluginData : DLLClass
{
    //関数デリゲート
    public struct DelegateType
    {
        public delegate IntPtr DLL_PluginData_CreatePluginData(IntPtr file_system_ptr);
        /// <summary>
        /// type is a plain int, checked against the object that CreatePluginData returned.
        /// </summary>
        public delegate bool DLL_PluginData_IsEnabled(IntPtr obj_ptr, int type);
        public delegate void DLL_PluginData_DeletePluginData(IntPtr obj_ptr);
    };

    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLPluginData() { }

    //===============================================
    //!< 関数接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Fields stay null until ConnectSupport assigns them here.
        ConnectSupport<DelegateType.DLL_PluginData_CreatePluginData>(dll, out CreatePluginData);
        ConnectSupport<DelegateType.DLL_PluginData_IsEnabled>(dll, out IsEnabled);
        ConnectSupport<DelegateType.DLL_PluginData_DeletePluginData>(dll, out DeletePluginData);
    }

    //===============================================
    //!< 関数
    //===============================================
    #region //関数

    public DelegateType.DLL_PluginData_CreatePluginData CreatePluginData;
    public DelegateType.DLL_PluginData_IsEnabled IsEnabled;
    public DelegateType.DLL_PluginData_DeletePluginData DeletePluginData;

    #endregion
}
