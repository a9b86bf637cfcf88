/*
 * Reads the script's current label name through the module. The name is written into the shared
 * temporary buffer as bytes, then decoded as UTF-8 up to the first zero byte, or as the whole
 * buffer if there is none.
 */
using System;

//==============================================================================
/// <summary>
/// Kagスクリプトのラップクラス 現在位置の取得
/// </summary>
public partial class KagScript
{
	//==============================================================================
	/// <summary>
	/// 現在のラベル名を取得
	/// </summary>
	/// <returns>ラベル名</returns>
	public unsafe string GetCurrentLabel()
	{
		byte[] buff = dll_.tmp_buff;
		fixed( byte* ptr = buff )
		{
			dll_kag_script_.GetCurrentLabel( ref data_, new System.IntPtr( ptr ), buff.Length );
		}

		int length = Array.IndexOf( buff, (byte)0 );
		return System.Text.Encoding.UTF8.GetString( buff, 0, length < 0 ? buff.Length : length );
	}
}
