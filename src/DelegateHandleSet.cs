/*
 * Keeps a delegate alive for native code by holding it together with a Normal GCHandle. The
 * garbage collector then cannot collect the delegate while an unmanaged function pointer made from
 * it is in use. Create replaces any earlier delegate, and Free drops both the reference and the
 * handle.
 */
using System.Runtime.InteropServices;


//==============================================================================
/// <summary>
/// 関数受け渡し用管理クラス
/// </summary>
public class DelegateHandleSet<T> where T:class
{
	/// <summary> 関数を指すデリゲートインスタンス </summary>
	public T						delegate_object_		= null;
	/// <summary> デリゲートインスタンスを捕まえている為の GCHandle </summary>
	public System.Runtime.InteropServices.GCHandle	 handle_ = new System.Runtime.InteropServices.GCHandle();


	//==============================================================================
	/// <summary>
	/// デフォルトコンストラクタ
	/// </summary>
	public DelegateHandleSet()
	{
	}


	//==============================================================================
	/// <summary>
	/// 関数オブジェクトを登録する
	/// </summary>
	/// <param name="function">登録する関数</param>
	public void Create( T function )
	{
		// Releases any handle left by an earlier Create first, so calling Create twice does not
		// leave the old handle allocated.
		Free();

		delegate_object_ = function;

		handle_ = System.Runtime.InteropServices.GCHandle.Alloc( delegate_object, System.Runtime.InteropServices.GCHandleType.Normal );
	}


	//==============================================================================
	/// <summary>
	/// 登録済みの関数オブジェクトを開放する
	/// </summary>
	public void Free()
	{
		delegate_object_ = null;

		// Checking IsAllocated makes Free harmless on a fresh instance or after an earlier Free.
		if(handle_.IsAllocated)
		{
			handle_.Free();
		}
	}


	#region property
	//==============================================================================
	/// <summary>
	/// デリゲートインスタンス参照用
	/// </summary>
	public T delegate_object
	{
		get	{ return delegate_object_; }
	}


	//==============================================================================
	/// <summary>
	/// ハンドル参照用
	/// </summary>
	public System.Runtime.InteropServices.GCHandle handle
	{
		get	{ return handle_; }
	}
	#endregion
}
