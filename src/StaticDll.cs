/*
 * Loads and unloads native libraries and looks up their exports through NativeLibrary. Each
 * failure becomes IntPtr.Zero or false instead of an exception. Three entry points of the main
 * module are imported by name.
 */
using System;

using System.Runtime.InteropServices;

/// DLL読み込み関数群
public static class StaticDll
{
    /// 本体DLL名 (DllImport用)
    private const string kMainDll = "cm3d2_x64";

    /// ロード 失敗時はIntPtr.Zero
    public static IntPtr LoadLibrary(string lpFileName)
    {
        IntPtr handle;
        if (false == NativeLibrary.TryLoad(lpFileName, out handle))
        {
            return IntPtr.Zero;
        }
        return handle;
    }

    /// 関数ポインタ取得 失敗時はIntPtr.Zero
    public static IntPtr GetProcAddress(IntPtr hModule, string procName)
    {
        IntPtr address;
        // A zero handle is rejected here, so a lookup on a library that failed to load also gives
        // IntPtr.Zero.
        if (IntPtr.Zero == hModule || false == NativeLibrary.TryGetExport(hModule, procName, out address))
        {
            return IntPtr.Zero;
        }
        return address;
    }

    /// 解放
    public static bool FreeLibrary(IntPtr hModule)
    {
        // Freeing a zero handle reports false; any other handle is freed and reports true.
        if (IntPtr.Zero == hModule)
        {
            return false;
        }
        NativeLibrary.Free(hModule);
        return true;
    }

    /// デバイスデータ作成
    [DllImport(kMainDll)]
    public static extern IntPtr CreateDeviceData();

    /// デバイスデータ削除
    [DllImport(kMainDll)]
    public static extern void DeleteDeviceData(IntPtr device_data);

    /// グラフィックデバイス通知
    [DllImport(kMainDll)]
    public static extern void UnitySetGraphicsDevice(IntPtr device, int device_type, int event_type);
}
