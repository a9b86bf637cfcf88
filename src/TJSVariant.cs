using System;

//==============================================================================
/// <summary>
/// TJSVariantクラス 上位クラス
/// </summary>
public class TJSVariant : TJSVariantRef, IDisposable
{
	/// <summary>
	/// Owns a native variant: it is created in the constructor and deleted in Dispose.
	/// </summary>
	private bool is_disposed_ = false;



	//==============================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TJSVariant() : base()
	{
		dll_tjs_variant_.Create( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// デストラクタ
	/// </summary>
	~TJSVariant()
	{
		// Fallback release for variants that were never disposed explicitly.
		Dispose( false );
	}


	//==============================================================================
	/// <summary>
	/// 解放処理
	/// </summary>
	public void Dispose()
	{
		Dispose( true );
		// After an explicit Dispose the finalizer is skipped. is_disposed_ still guards against a
		// repeated Dispose.
		GC.SuppressFinalize( this );
	}


	//==============================================================================
	/// <summary>
	/// 開放処理
	/// </summary>
	/// <param name="is_release_managed_code">manage.code を開放するか</param>
	protected void Dispose( bool is_release_managed_code )
	{
		// A variant whose constructor threw holds no native variant.
		if(is_disposed_ || null == dll_tjs_variant_)
		{
			return;
		}

		// The native variant is deleted before dll_tjs_variant_ is cleared, because the delete
		// call goes through it.
		dll_tjs_variant_.Delete( ref data_ );
		
		dll_ = null;
		dll_tjs_variant_ = null;

		is_disposed_ = true;
	}
}
