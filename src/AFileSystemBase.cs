using System;

//==============================================================================
/// <summary>
/// ファイルシステム基礎
/// </summary>
public abstract class AFileSystemBase : IDisposable
{
	/// <summary> 解放フラグ </summary>
	protected bool is_disposed_ = false;


	//==============================================================================
	/// <summary>
	/// 解放待ちデストラクタ
	/// </summary>
	~AFileSystemBase()
	{
		Dispose( false );
	}


	/// <summary> 有効判定 </summary>
	public abstract bool IsValid();

	/// <summary> 登録されているすべてのフォルダから自動的にパスを追加する </summary>
	public abstract void AddAutoPathForAllFolder();

	/// <summary> ファイルを開く </summary>
	public abstract AFileBase FileOpen( string file_name );

	/// <summary> 指定したファイルが存在するかどうか </summary>
	public abstract bool IsExistentFile( string file_name );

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
	public abstract DLLFileSystem.Data object_data
	{ get; }
	#endregion
}
