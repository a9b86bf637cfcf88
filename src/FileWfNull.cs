using System;

//==============================================================================
/// <summary>
/// 見つからなかったファイル 常に無効
/// </summary>
public class FileWfNull : AFileBase
{
	//==============================================================================
	/// <summary>
	/// object データの有効性チェック用
	/// </summary>
	/// <returns>常に false</returns>
	public override bool IsValid()
	{
		return false;
	}


	//==============================================================================
	/// <summary>
	/// IDisposable Method
	/// </summary>
	/// <param name="is_release_managed_code"></param>
	protected override void Dispose( bool is_release_managed_code )
	{
		is_disposed_ = true;
	}


	#region property
	//==============================================================================
	/// <summary>
	/// dll側へのデータ
	/// </summary>
	public override DLLFile.Data object_data
	{ get { return new DLLFile.Data(); } }
	#endregion
}
