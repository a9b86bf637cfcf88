/*
 * Routes native TJS function calls to the TJSScript that registered them. Scripts add themselves
 * to instance_list under their unique ID, and StaticFunction reads the class ID from the native
 * argument block to pick the owner, which then dispatches by function name key.
 */
using System;
using System.Collections.Generic;




//==============================================================================
/// <summary>
/// TJSのイベントを処理するクラス
/// </summary>
public class TJSFunctionEvent
{
	//==============================================================================
	/// <summary>
	/// static field
	/// </summary>
	static private Dictionary<ulong, TJSScript>	instance_list = new Dictionary<ulong, TJSScript>();


	//==============================================================================
	/// <summary>
	/// TJS のコールバック関数
	/// </summary>
	/// <param name="param_access_ptr">引数のアクセス管理用ポインタ</param>
	/// <param name="result">処理の返し値</param>
	static public void StaticFunction( System.IntPtr param_access_ptr, System.IntPtr result )
	{
		TJSParamAccess param_access =new TJSParamAccess( param_access_ptr );
		ulong method_id = param_access.GetClassUniqueId();

		// だれかのTJSメソッドじゃない
		if( !instance_list.ContainsKey( method_id ) )
		{
			// An unknown class ID returns without raising anything and leaves the native result
			// untouched.
			return;
		}
		
		TJSScript	instance = instance_list[ method_id ];
		
		instance.CallFunction( param_access, result );
	}


	//==============================================================================
	/// <summary>
	/// クラスインスタンスの追加
	/// </summary>
	/// <param name="id">クラスを識別するID</param>
	/// <param name="add_inst">追加するクラスインスタンス</param>
	static public void AddInstance( ulong id, TJSScript add_inst )
	{
		// A duplicate ID makes Dictionary.Add throw.
		instance_list.Add( id, add_inst );
	}


	//==============================================================================
	/// <summary>
	/// クラスインスタンスの削除
	/// </summary>
	/// <param name="id">クラスを識別するID</param>
	static public void RemoveInstance( ulong id )
	{
		// Removing an ID that is not present does nothing.
		instance_list.Remove( id );
	}
}
