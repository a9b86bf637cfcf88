/*
 * Wraps the native argument block of one TJS function call. It exposes the argument count,
 * bounds-checked access to each argument as a TJSVariantRef, and the class ID and function name
 * key that TJSFunctionEvent and TJSScript use for dispatch.
 */
using System;




//==============================================================================
/// <summary>
/// TJSの引数クラス
/// </summary>
public class TJSParamAccess
{
	private System.IntPtr param_access_ptr_ = System.IntPtr.Zero;

	private Cm3D2Dll			dll_				= null;
	private DLLTJSParamAccess	dll_param_access_	= null;



	//==============================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="param_access_ptr">データポインタ</param>
	public TJSParamAccess( System.IntPtr param_access_ptr )
	{
		// The pointer is stored without checks; a zero pointer is passed on to native calls as is.
		param_access_ptr_ = param_access_ptr;

		dll_ = DLLManager.cm3d2dll;
		if(dll_ == null)
		{
			throw new System.ArgumentNullException();
		}

		dll_param_access_ = dll_.call.tjs_param_access;
	}


	//==============================================================================
	/// <summary>
	/// 引数にアクセスする
	/// </summary>
	/// <param name="num">引数のインデックス</param>
	/// <returns>引数クラス参照用</returns>
	public TJSVariantRef At( int num )
	{
		// Valid indices run from 0 to Size() - 1, with Size() read from native code on each call.
		// With 2 arguments, At(2) and At(-1) both throw ArgumentOutOfRangeException.
		if(num < 0 || Size() <= num)
		{
			throw new System.ArgumentOutOfRangeException( "num", num, "要素へのアクセスが不正です" );
		}

		System.IntPtr tjs_variant_ptr = dll_param_access_.At( param_access_ptr_, num );

		// A zero pointer from native code makes the TJSVariantRef constructor throw
		// ArgumentNullException.
		return new TJSVariantRef( tjs_variant_ptr );
	}


	//==============================================================================
	/// <summary>
	/// 引数の数を取得
	/// </summary>
	/// <returns>引数の長さ</returns>
	public int Size()
	{
		return dll_param_access_.Size( param_access_ptr_ );
	}


	//==============================================================================
	/// <summary>
	/// クラスを判別するユニークIDの取得
	/// </summary>
	/// <returns>クラスID</returns>
	public ulong GetClassUniqueId()
	{
		return dll_param_access_.GetClassUniqueId( param_access_ptr_ );
	}


	//==============================================================================
	/// <summary>
	/// 呼び出された関数の名前キーを取得
	/// </summary>
	/// <returns>関数の名前キー</returns>
	public ulong GetFunctionNameKey()
	{
		return dll_param_access_.GetNameKey( param_access_ptr_ );
	}

}
