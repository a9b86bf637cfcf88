using System;

//==============================================================================
/// <summary>
/// ファイル基礎
/// </summary>
public abstract class AFileBase : IDisposable
{
	/// <summary> 解放フラグ </summary>
	protected bool is_disposed_ = false;


	//==============================================================================
	/// <summary>
	/// 解放待ちデストラクタ
	/// </summary>
	~AFileBase()
	{
		Dispose( false );
	}


	/// <summary> 有効判定 </summary>
	public abstract bool IsValid();

	/// <summary> 解放処理 </summary>
	protected abstract void Dispose( bool is_release_managed_code );


	//==============================================================================
	/// <summary>
	/// 解放処理
	/// </summary>
	public void Dispose()
	{
		Dispose( true );
		GC.SuppressFinalize( this );
	}


	#region property
	/// <summary> dll側へのデータ </summary>
	public abstract DLLFile.Data object_data
	{ get; }
	#endregion
}
