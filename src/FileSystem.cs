/*
 * Two file systems, one over folders on disk and one over archives, each wrap a native file-system
 * object created through DLLManager.cm3d2dll. Each is identified by a data handle that every call
 * passes by reference. The constructor creates the native object, the Add and SetBaseDirectory
 * methods configure its search paths, FileOpen and IsExistentFile query it, and Dispose deletes
 * it. The folder variant caches the native file_system interface once, while the archive variant
 * fetches it through dll_.call on each call. object_data exposes the handle so other wrappers,
 * such as a script engine, can use the same native object.
 */
using System;

//==============================================================================
/// <summary>
/// ファイルシステムWindows
/// </summary>
public class FileSystemWindows : AFileSystemBase
{
	private Cm3D2Dll            dll_        = null;
	private DLLFileSystem       file_system_= null;
	/// <summary>
	/// Handle to the native file system; CreatemWindowsSystem fills it in, and every later native
	/// call receives it by reference.
	/// </summary>
	private DLLFileSystem.Data  data_       = new DLLFileSystem.Data();


	//==============================================================================
	/// <summary>
	/// デフォルトコンストラクタ
	/// </summary>
	public FileSystemWindows()
	{
		dll_ = DLLManager.cm3d2dll;
		// Without the loaded library no native object can be made, so construction fails with
		// ArgumentNullException instead of leaving a half-built wrapper.
		if(dll_ == null)
		{
			throw new System.ArgumentNullException();
		}

		file_system_ = dll_.call.file_system;
		file_system_.CreatemWindowsSystem( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// object データの有効性チェック用
	/// </summary>
	/// <returns>有効なら true</returns>
	public override bool IsValid()
	{
		return file_system_.IsValid( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// 登録されているすべてのフォルダから自動的にパスを追加する
	/// </summary>
	public override void AddAutoPathForAllFolder()
	{
		file_system_.AddAutoPathForAllFolder( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// フォルダを追加する
	/// </summary>
	/// <param name="path">追加する相対パス</param>
	/// <returns>成功すれば true</returns>
	public bool AddFolder( string path )
	{
		// Paths given here and to AddAutoPath are passed unchanged to the native object; the
		// managed side does no checking of null or empty strings.
		return file_system_.AddFolder( ref data_, path );
	}


	//==============================================================================
	/// <summary>
	/// ディレクトリを 自動で追加する
	/// </summary>
	/// <param name="path">自動で追加するディレクトリパス</param>
	/// <returns>成功すれば true</returns>
	public bool AddAutoPath( string path )
	{
		return file_system_.AddAutoPath( ref data_, path );
	}


	//==============================================================================
	/// <summary>
	/// ベースディレクトリを再設定する
	/// </summary>
	/// <param name="f_strPathFileName">アプリケーション位置からの相対パス</param>
	/// <returns>設定に成功すれば true</returns>
	public bool SetBaseDirectory( string f_strPathFileName )
	{
		return file_system_.SetBaseDirectory( ref data_, f_strPathFileName );
	}


	//==============================================================================
	/// <summary>
	/// ファイルを開く
	/// </summary>
	/// <param name="file_name">ファイル名</param>
	/// <returns>ファイルオブジェクト</returns>
	public override AFileBase FileOpen( string file_name )
	{
		DLLFile.Data result = new DLLFile.Data();
		// The native call fills result, and a zero object_pointer means no file object was
		// produced. The caller then gets a FileWfNull object instead of null, so FileOpen never
		// returns null.
		file_system_.GetFile( ref data_, file_name, ref result );

		if(result.object_pointer == System.IntPtr.Zero)
		{
			return new FileWfNull();
		}

		return new WfFile( result );
	}


	//==============================================================================
	/// <summary>
	/// 指定したファイルが存在するかどうか
	/// </summary>
	/// <param name="file_name"></param>
	/// <returns>存在した場合 true を返す</returns>
	public override bool IsExistentFile( string file_name )
	{
		return file_system_.IsExistentFile( ref data_, file_name );
	}


	//==============================================================================
	/// <summary>
	/// IDisposable Method
	/// </summary>
	/// <param name="is_release_managed_code"></param>
	protected override void Dispose( bool is_release_managed_code )
	{
		// A second Dispose returns here, so the native object is deleted at most once.
		if(is_disposed_)
		{
			return;
		}

		// After this, file_system_ is null, so any later method call on this wrapper throws
		// NullReferenceException rather than reaching the deleted native object.
		file_system_.DeleteFileSystem( ref data_ );

		dll_		= null;
		file_system_= null;
		is_disposed_= true;
	}


	#region property
	//==============================================================================
	/// <summary>
	/// dll側へのデータ
	/// </summary>
	public override DLLFileSystem.Data object_data
	{ get { return data_; } }
	#endregion
}


//==============================================================================
/// <summary>
/// ファイルシステムアーカイブ
/// </summary>
public class FileSystemArchive : AFileSystemBase
{
	private Cm3D2Dll            dll_        = null;
	/// <summary>
	/// Despite its name this is the native handle itself, not an interface object;
	/// CreateArchiveSystem fills it and every method passes it by reference.
	/// </summary>
	private DLLFileSystem.Data	file_system_= new DLLFileSystem.Data();


	//==============================================================================
	/// <summary>
	/// デフォルトコンストラクタ
	/// </summary>
	public FileSystemArchive()
	{
		dll_ = DLLManager.cm3d2dll;
		if(dll_ == null)
		{
			throw new System.ArgumentNullException();
		}
		
		// Unlike the folder variant, the native interface is looked up through dll_.call on each
		// call rather than cached in a field.
		dll_.call.file_system.CreateArchiveSystem(ref file_system_);
	}


	//==============================================================================
	/// <summary>
	/// object データの有効性チェック用
	/// </summary>
	/// <returns>有効なら true</returns>
	public override bool IsValid()
	{
		return dll_.call.file_system.IsValid( ref file_system_ );
	}


	//==============================================================================
	/// <summary>
	/// 登録されているすべてのフォルダから自動的にパスを追加する
	/// </summary>
	public override void AddAutoPathForAllFolder()
	{
		dll_.call.file_system.AddAutoPathForAllFolder( ref file_system_ );
	}


	//==============================================================================
	/// <summary>
	/// アーカイブを追加
	/// </summary>
	/// <param name="path">ベースパスからの相対パス</param>
	/// <returns>成功すれば true</returns>
	public bool AddArchive( string path )
	{
		return dll_.call.file_system.AddArchive( ref file_system_, path );
	}


	//==============================================================================
	/// <summary>
	/// ディレクトリを 自動で追加する
	/// </summary>
	/// <param name="path">自動で追加するディレクトリパス</param>
	/// <returns>成功すれば true</returns>
	public bool AddAutoPath( string path )
	{
		return dll_.call.file_system.AddAutoPath( ref file_system_, path );
	}


	//==============================================================================
	/// <summary>
	/// ベースディレクトリを再設定する
	/// </summary>
	/// <param name="path">アプリケーション位置からの相対パスファイル名</param>
	/// <returns>設定に成功すれば true</returns>
	public bool SetBaseDirectory( string path )
	{
		return dll_.call.file_system.SetBaseDirectory( ref file_system_, path );
	}


	//==============================================================================
	/// <summary>
	/// ファイルを開く
	/// </summary>
	/// <param name="file_name">ファイル名</param>
	/// <returns>ファイルオブジェクト</returns>
	public override AFileBase FileOpen( string file_name )
	{
		DLLFile.Data result = new DLLFile.Data();
		dll_.call.file_system.GetFile( ref file_system_, file_name, ref result );

		// Same contract as the folder variant: a zero object_pointer yields FileWfNull, and
		// anything else is wrapped in WfFile.
		if(result.object_pointer == System.IntPtr.Zero)
		{
			return new FileWfNull();
		}

		return new WfFile( result );
	}


	//==============================================================================
	/// <summary>
	/// 指定したファイルが存在するかどうか
	/// </summary>
	/// <param name="file_name"></param>
	/// <returns>存在した場合 true を返す</returns>
	public override bool IsExistentFile( string file_name )
	{
		return dll_.call.file_system.IsExistentFile( ref file_system_, file_name );
	}


	//==============================================================================
	/// <summary>
	/// IDisposable Method
	/// </summary>
	/// <param name="is_release_managed_code"></param>
	protected override void Dispose( bool is_release_managed_code )
	{
		if(is_disposed_)
		{
			return;
		}

		// dll_ is cleared after the native delete, so any later call that goes through dll_.call
		// throws NullReferenceException; object_data still returns the old handle.
		dll_.call.file_system.DeleteFileSystem( ref file_system_ );

		dll_		= null;
		is_disposed_= true;
	}


	#region property
	//==============================================================================
	/// <summary>
	/// dll側へのデータ
	/// </summary>
	public override DLLFileSystem.Data object_data
	{
		get { return file_system_; }
	}
	#endregion
}
