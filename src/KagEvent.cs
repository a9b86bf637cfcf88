/*
 * Routes callbacks from native KAG script code to the matching KagScript instance. Native code
 * only calls static functions, so each KagScript registers itself in the shared instance_list
 * under its unique ID. Each static entry point then finds the owner, either from the class ID in
 * the tag data or by resolving the native script pointer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;




//==============================================================================
/// <summary>
/// TJSのイベントを処理するクラス
/// </summary>
public class KagEvent
{
	//==============================================================================
	/// <summary>
	/// static field
	/// </summary>
	static private Dictionary<ulong, KagScript>	instance_list = new Dictionary<ulong, KagScript>();


	//==============================================================================
	/// <summary>
	/// Kag のコールバック関数
	/// </summary>
	/// <param name="val">KagScript の情報管理用クラス</param>
	/// <returns>処理結果。trueなら継続、falseなら中断します</returns>
	static public bool StaticEventFunction( System.IntPtr val )
	{
		// The using block disposes the support object, and with it its scratch variant, as soon as
		// the tag handler returns.
		using (KagTagSupport support = new KagTagSupport( val ))
		{
			ulong method_id = support.GetClassUniqueid();

			// だれかのKagメソッドじゃない
			if(instance_list.ContainsKey( method_id ) == false)
			{
				// false here tells the native side to stop, which is what happens for a tag whose
				// script was never registered or has already removed itself.
				return false;
			}

			// 派生先の定期処理を呼び出す
			KagScript instance = instance_list[method_id];

			return instance.CallTag( support.GetTagKey(), support );
		}
	}



	static public void StaticOnLabelEventFunction( IntPtr basic_kagscript_ptr, bool readed )
	{
		if (instance_list.Count <= 0)
		{
			return;
		}

		// ulong.MaxValue marks that no ID has been resolved yet.
		ulong class_id = ulong.MaxValue;

		// IDの取得
		foreach (var id in instance_list.Keys)
		{
			// Only the first instance enumerated is asked, through its dll_kag_script_, to turn
			// the native pointer into a unique ID; the loop never looks at a second entry.
			class_id = instance_list[id].GetUniqueIDFromBasicKagScriptPtr( basic_kagscript_ptr );
			break;
		}

		// IDが見つからない
		if (class_id == ulong.MaxValue)
		{
			return;
		}

		instance_list[class_id].CallOnLabelEvent( readed );
		return;
	}



	static public void StaticReplaceEventFunction( IntPtr basic_kagscript_ptr, [In, MarshalAs( UnmanagedType.LPStr )] string filename, IntPtr dest, int dest_size )
	{
		if (instance_list.Count <= 0)
		{
			return;
		}

		ulong class_id = ulong.MaxValue;

		// IDの取得
		foreach (var id in instance_list.Keys)
		{
			class_id = instance_list[id].GetUniqueIDFromBasicKagScriptPtr( basic_kagscript_ptr );
			break;
		}

		// IDが見つからない
		if (class_id == ulong.MaxValue)
		{
			return;
		}

		instance_list[class_id].CallReplaceEvent( filename, dest, dest_size );
		return;
	}

	static public void StaticOnScenarioLoadFunction( IntPtr basic_kagscript_ptr, [In, MarshalAs( UnmanagedType.LPStr )] string filename, [In, MarshalAs( UnmanagedType.LPStr )] string labelname )
	{
		if (instance_list.Count <= 0)
		{
			return;
		}

		ulong class_id = ulong.MaxValue;

		// IDの取得
		foreach (var id in instance_list.Keys)
		{
			class_id = instance_list[id].GetUniqueIDFromBasicKagScriptPtr( basic_kagscript_ptr );
			break;
		}

		// IDが見つからない
		if (class_id == ulong.MaxValue)
		{
			return;
		}

		instance_list[class_id].OnScenarioLoadEvent( filename, labelname );
		return;
	}
	

	//==============================================================================
	/// <summary>
	/// クラスインスタンスの追加
	/// </summary>
	/// <param name="id">クラスを識別するID</param>
	/// <param name="add_inst">追加するクラスインスタンス</param>
	static public void AddInstance( ulong id, KagScript add_inst )
	{
		// Dictionary.Add throws ArgumentException when the ID is already registered, so each ID
		// maps to exactly one script.
		instance_list.Add( id, add_inst );
	}


	//==============================================================================
	/// <summary>
	/// クラスインスタンスの削除
	/// </summary>
	/// <param name="id">クラスを識別するID</param>
	static public void RemoveInstance( ulong id )
	{
		instance_list.Remove( id );
	}
}
