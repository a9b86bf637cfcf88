/*
 * Loads a native library when a subclass is constructed and keeps its module handle. It first
 * tries the x86 file name under the Plugins folder of the Unity data path, then the x64 one.
 * GetProcDelegate turns a named export of that module into a managed delegate, or null when the
 * lookup fails. Dispose or the finalizer frees the module once, then leaves the handle at zero.
 */
using System;

using System.Runtime.InteropServices;
using UnityEngine;

/// DLL連携基礎 x86 x64で挙動が異なるときはBase分けてください
public abstract class BaseDllPack : IDisposable
{
    /// dllファイル名
    abstract protected string module_name_x86
    { get; }
    /// dllファイル名
    abstract protected string module_name_x64
    { get; }

    /// UnityData上のディレクトリ
    public const string kUseDllPath_x86 = "Plugins/";
    public const string kUseDllPath_x64 = "Plugins/";

    /// モジュールハンドル
    protected IntPtr module_handle_;

    /// 解放フラグ
    private bool is_disposed_;

    /// UnityData上のパス
    public readonly string kAppDataPath = Application.dataPath + '/';
    
    /// コンストラクタ
    public BaseDllPack()
    {
        /// ロード処理
        module_handle_ = StaticDll.LoadLibrary(kAppDataPath + kUseDllPath_x86 + module_name_x86);
        // A zero handle means the x86 load failed, so the x64 file name is tried next. A handle
        // from the first attempt is kept and the second load is skipped.
        if (IntPtr.Zero == module_handle_)
        {
            module_handle_ = StaticDll.LoadLibrary(kAppDataPath + kUseDllPath_x64 + module_name_x64);
        }

        // If both loads fail, only an error is logged and the object is still built with a zero
        // handle.
        if (IntPtr.Zero == module_handle_)
        {
            Debug.LogError("loaded dll : " + module_name_x86 + " & " + module_name_x64);
        }
    }

    /// オーバーライド無し
    ~BaseDllPack()
    {
        this.ExecDispose();
    }

    /// 関数ポインタ取得
    public void GetProcDelegate<T>(out T dest, string method) where T : class
    {
        // A missing export gives a zero pointer, for which GetDelegateForFunctionPointer throws.
        // The catch turns any such exception into a null dest plus a log entry, so callers must
        // check dest.
        IntPtr symbol_definition = StaticDll.GetProcAddress(module_handle_, method);
        try
        {
            dest = Marshal.GetDelegateForFunctionPointer(symbol_definition, typeof(T)) as T;
        }
        catch 
        {
            dest = null;
            Debug.LogError("not found method => " + method);
        }
    }

    //================================================================================================================//

    public void Dispose()
    {
        this.ExecDispose();

        // The module is already freed here, so the finalizer has nothing left to do.
        GC.SuppressFinalize(this);
    }

    //================================================================================================================//

    /// 解放
    virtual protected void ExecDispose()
    {
        // Makes repeated Dispose calls and a later finalizer run do nothing.
        if (true == is_disposed_)
        {
            return;
        }

        if(IntPtr.Zero != module_handle_)
        {
            // DLL解放処理
            bool success = StaticDll.FreeLibrary(module_handle_);
            if(true == success)
            {
                Debug.Log("DllPack::FreeLibrary success!!");
            }
            else
            {
                Debug.Log("DllPack::FreeLibrary failed");
            }
        }
        // The handle is cleared even when FreeLibrary reports failure, so no second free is
        // attempted.
        module_handle_ = IntPtr.Zero;

        is_disposed_ = true;
    }
}
