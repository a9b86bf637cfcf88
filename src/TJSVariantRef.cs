/*
 * Gives managed access to a native TJS variant: reading it as integer, real, bool or string,
 * writing those types, clearing it and reading its type. The public constructor only attaches to a
 * variant that native code owns, such as an argument or result slot. The protected one leaves
 * data_ empty for TJSVariant, which creates and deletes its own native variant.
 */
using System;

//==============================================================================
/// <summary>
/// TJSVariantクラス 参照用
/// </summary>
public class TJSVariantRef
{
	protected Cm3D2Dll		dll_			= null;
	protected DLLTJSVariant	dll_tjs_variant_= null;
	protected DLLTJSVariant.Data data_ = new DLLTJSVariant.Data();


	//==============================================================================
	/// <summary>
	/// TJSのVarが指すデータポインタを参照
	/// </summary>
	/// <param name="tjs_variant_ptr">DirectVarPtr</param>
	public TJSVariantRef( System.IntPtr tjs_variant_ptr )
	{
		dll_ = DLLManager.cm3d2dll;
		if(dll_ == null)
		{
			throw new System.ArgumentNullException();
		}

		// A zero pointer is refused here, so every instance built this way refers to some native
		// variant.
		if(tjs_variant_ptr == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}

		dll_tjs_variant_ = dll_.call.tjs_variant;

		// Reference attaches data_ to the existing native variant instead of creating one, and
		// nothing in this class deletes it.
		dll_tjs_variant_.Reference( ref data_, tjs_variant_ptr );
	}


	//==============================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	protected TJSVariantRef()
	{
		dll_ = DLLManager.cm3d2dll;
		if(dll_ == null)
		{
			throw new System.ArgumentNullException();
		}
		
		dll_tjs_variant_ = dll_.call.tjs_variant;
	}


	//==============================================================================
	/// <summary>
	/// Variantデータをクリア
	/// </summary>
	public void Clear()
	{
		dll_tjs_variant_.Clear( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// int値に変換
	/// </summary>
	/// <returns></returns>
	public int AsInteger()
	{
		return dll_tjs_variant_.AsInteger( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// bool値に変換
	/// </summary>
	/// <returns>AsInteger()が0なら false を返す</returns>
	public bool AsBool()
	{
		// Any nonzero integer reads as true, for example 2 and -1.
		return AsInteger() != 0;
	}


	//==============================================================================
	/// <summary>
	/// float値に変換
	/// </summary>
	/// <returns></returns>
	public float AsReal()
	{
		return dll_tjs_variant_.AsReal( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// 文字列に変換
	/// </summary>
	/// <returns></returns>
	public unsafe string AsString()
	{
		// The shared dll_.tmp_buff buffer is reused by every call, and native code is given its
		// length, so that length caps how much of the string comes back.
		byte[] buff = dll_.tmp_buff;
		fixed( byte* ptr = buff )
		{
			dll_tjs_variant_.AsString( ref data_, new System.IntPtr( ptr ), buff.Length );
		}

		// The text ends at the first zero byte. If native code writes "abc" then 0, IndexOf
		// returns 3 and "abc" is decoded; with no zero byte, the whole buffer is decoded.
		int length = Array.IndexOf( buff, (byte)0 );
		return System.Text.Encoding.UTF8.GetString( buff, 0, length < 0 ? buff.Length : length );
	}


	//==============================================================================
	/// <summary>
	/// int型代入
	/// </summary>
	/// <param name="nums"></param>
	public void SetInteger( int nums )
	{
		dll_tjs_variant_.SetInteger( ref data_, nums );
	}


	//==============================================================================
	/// <summary>
	/// bool型代入
	/// </summary>
	/// <param name="value"></param>
	public void SetBool( bool value )
	{
		// Booleans are stored as integer 1 or 0, so AsBool reads them back through AsInteger.
		int int_val;
		if(value)
		{
			int_val = 1;
		}
		else
		{
			int_val = 0;
		}

		dll_tjs_variant_.SetInteger( ref data_, int_val );
	}


	//==============================================================================
	/// <summary>
	/// float型代入
	/// </summary>
	/// <param name="nums"></param>
	public void SetReal( float nums )
	{
		dll_tjs_variant_.SetReal( ref data_, nums );
	}


	//==============================================================================
	/// <summary>
	/// 文字列の設定
	/// </summary>
	/// <param name="str"></param>
	public void SetString( string str )
	{
		dll_tjs_variant_.SetString( ref data_, str );
	}


	#region property
	//==============================================================================
	/// <summary>
	/// Variantが指す値のタイプを取得
	/// </summary>
	public Type type
	{
		get
		{
			// The native type code is cast directly, so a code outside 0 to 5 yields an unnamed
			// Type value.
			return (Type)(dll_tjs_variant_.GetTJSType( ref data_ ));
		}
	}


	//==============================================================================
	/// <summary>
	/// データ参照用
	/// </summary>
	public DLLTJSVariant.Data object_data
	{
		get { return data_; }
	}
	#endregion


	//==============================================================================
	/// <summary>
	/// データタイプ Enum
	/// </summary>
	public enum Type
	{
		tvtVoid			= 0,	// 何もない
		tvtObject		= 1,	// オブジェクト
		tvtString		= 2,	// 文字列
		tvtOctet		= 3,	// reserve
		tvtInteger		= 4,	// 整数
		tvtReal			= 5,	// 小数
	};
};
