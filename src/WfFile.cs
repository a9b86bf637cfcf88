/*
 * Wraps a file that the module has opened. It keeps the module's file data and the file call
 * table, asks the module whether the file is still usable, and closes the file once, on disposal.
 */
using System;

//==============================================================================
/// <summary>
/// ファイルシステムから開いたファイル
/// </summary>
public class WfFile : AFileBase
{
	private DLLFile			dll_file_	= null;
	private DLLFile.Data	data_		= new DLLFile.Data();


	//==============================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="data">dll側のファイルデータ</param>
	public WfFile( DLLFile.Data data )
	{
		// The module must be loaded before construction; otherwise an ArgumentNullException is
		// thrown.
		Cm3D2Dll dll = DLLManager.cm3d2dll;
		if(dll == null)
		{
			throw new System.ArgumentNullException();
		}

		dll_file_	= dll.call.file;
		data_		= data;
	}


	//==============================================================================
	/// <summary>
	/// object データの有効性チェック用
	/// </summary>
	/// <returns>有効なら true</returns>
	public override bool IsValid()
	{
		// After disposal the call table is null, so this flag must be checked before the module is
		// asked.
		if(is_disposed_)
		{
			return false;
		}

		return dll_file_.IsValid( ref data_ );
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

		// The module closes the file before the call table is dropped. A second Dispose returns
		// early at the flag check.
		dll_file_.Close( ref data_ );

		dll_file_	= null;
		is_disposed_= true;
	}


	#region property
	//==============================================================================
	/// <summary>
	/// dll側へのデータ
	/// </summary>
	public override DLLFile.Data object_data
	{ get { return data_; } }
	#endregion
}
