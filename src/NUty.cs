/*
 * Holds helpers shared by the wrappers: Win32 imports for a message box and the active window, and
 * a Shift-JIS decoder for zero-terminated byte buffers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

/// 汎用ユーティリティ
public static class NUty
{
    /// Shift-JIS
    private static Encoding shift_jis_;

    /// メッセージボックス
    [DllImport("user32", EntryPoint = "MessageBoxA")]
    public static extern int WinMessageBox(IntPtr hWnd, [MarshalAs(UnmanagedType.LPStr)] string lpText, [MarshalAs(UnmanagedType.LPStr)] string lpCaption, uint uType);

    /// アクティブウィンドウ取得
    [DllImport("user32", EntryPoint = "GetActiveWindow")]
    public static extern IntPtr GetWindowHandle();

    /// Shift-JISとして読む 最初のNULまで
    public static string ReadAsShiftJis(byte[] data)
    {
        // The code-page provider is registered and code page 932 is fetched on the first call
        // only; later calls reuse the cached encoding.
        if (null == shift_jis_)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            shift_jis_ = Encoding.GetEncoding(932);
        }

        // A buffer with no zero byte is decoded whole, and a leading zero gives an empty string.
        int length = Array.IndexOf(data, (byte)0);
        if (0 > length)
        {
            length = data.Length;
        }
        return shift_jis_.GetString(data, 0, length);
    }
}
