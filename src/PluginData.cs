/*
 * Wraps a native plugin data object created from a file system's native object pointer. It reports
 * whether a plugin type is enabled and deletes the native object once, through Dispose or the
 * finalizer.
 */
using System;

/// プラグインデータ
public class PluginData : IDisposable
{
    /// 解放フラグ
    protected bool is_disposed_;

    /// アクセス用DLL
    private DLLPluginData dll_plugin_data_;

    /// クラスポインタ
    private IntPtr class_ptr_;

    /// コンストラクタ
    public PluginData(AFileSystemBase file_system)
    {
        dll_plugin_data_ = DLLManager.cm3d2dll.call.plugin_data;
        class_ptr_ = dll_plugin_data_.CreatePluginData(file_system.object_data.object_pointer);
    }

    /// 解放待ちデストラクタ
    ~PluginData()
    {
        Dispose(false);
    }

    /// アドオン有効判定
    public bool IsEnabled(Type type)
    {
        // NON is -1 and counts as enabled without asking the DLL. The other members pass their int
        // value: VP001 is 0, and so on up to PERSONAL002 at 6.
        if(Type.NON == type)
        {
            return true;
        }

        return dll_plugin_data_.IsEnabled(class_ptr_, (int)type);
    }

    //================================================================================================================//

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    //================================================================================================================//

    /// 解放
    protected unsafe void Dispose(bool is_release_managed_code)
    {
        if(true == is_disposed_)
        {
            return;
        }

        if (IntPtr.Zero != class_ptr_)
        {
            dll_plugin_data_.DeletePluginData(class_ptr_);
        }
        // Pointer and DLL reference are cleared after deletion, so nothing still refers to the
        // deleted native object.
        class_ptr_ = (IntPtr)0;
        dll_plugin_data_ = null;

        is_disposed_ = true;
    }

    /// プラグイン種別
    public enum Type
    {
        NON = -1,

        VP001,
        PERSONAL001,
        PP001,
        DENKIGAI2015W_VOICE_CD,
        DENKIGAI2015W,
        EVENT001,
        PERSONAL002
    }
}
