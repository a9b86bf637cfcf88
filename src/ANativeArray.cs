/*
 * Base class for arrays stored in native memory through the DLL's native-array calls. The
 * constructor fetches the shared DLL handle, subclasses set class_ptr_, and Dispose or the
 * finalizer deletes that memory exactly once.
 */
using System;

/// <summary>
/// ネイティブコード（メモリ）上に配列を生成するためのクラス.
/// 所属するメンバ変数が自明な型ではない場合には使用不可となる可能性あり.
/// また，コンストラクタにてネイティブコード上にメモリを動的確保するため
/// 一時変数として使用せずに，有効な変数にのみ使用することが望ましい.
/// というか，一時変数として使用したらマジで駄目
/// </summary>
public abstract class ANativeArray : IDisposable
{
	protected bool is_disposed_;

	protected Cm3D2Dll dll_;

	protected DLLNativeArray dll_native_array_;

	protected IntPtr class_ptr_;

	public ANativeArray()
	{
		dll_ = DLLManager.cm3d2dll;

		// Without the DLL handle no native memory can be allocated, so construction stops here.
		if( dll_ == null ) throw new System.ArgumentNullException();

		dll_native_array_ = dll_.call.native_array;
	}

	~ANativeArray()
	{
		Dispose( false );
	}

	public int Length { get { return dll_native_array_.GetSize( class_ptr_ ); } }

	public void Dispose()
	{
		Dispose( true );
		GC.SuppressFinalize( this );
	}

	/// <summary>
	/// デストラクタと Dispose に共通する処理を持つメソッド
	/// </summary>
	protected void Dispose( bool is_release_managed_code )
	{
		// Makes repeat calls do nothing, so the native block is deleted at most once.
		if( is_disposed_ ) return;

		if( class_ptr_ != IntPtr.Zero )
		{
			dll_native_array_.Delete( class_ptr_ );
		}

		// 無効な値をセットしておくことで何かあった場合に例外を発生させる
		class_ptr_ = IntPtr.Zero;

		dll_ = null;
		dll_native_array_ = null;

		is_disposed_ = true;
	}
}
