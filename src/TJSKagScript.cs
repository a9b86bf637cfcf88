/*
 * Wraps a native KAG scenario interpreter that runs on top of a TJSScript engine. KagScript
 * creates the native script, registers itself with KagEvent under its unique ID, and pins four
 * static callbacks with DelegateHandleSet. The label, replace and scenario-load callbacks go to
 * native code at construction, and the tag callback is handed over each time a tag handler is
 * added. When a registered tag runs, KagEvent builds a KagTagSupport over the native tag data, and
 * KagScript.CallTag picks the handler by tag key. Dispose undoes the registrations before deleting
 * the native script.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

public class KagTagSupport : IDisposable
{
	/// <summary>
	/// Pointer to the native tag data passed to the callback; this class never frees it.
	/// </summary>
	private System.IntPtr	object_ptr_			= System.IntPtr.Zero;
	private Cm3D2Dll		dll_				= null;
	/// <summary>
	/// Scratch variant that GetTagProperty fills; it is the only native resource this class owns,
	/// and Dispose releases it.
	/// </summary>
	private TJSVariant		result_				= null;
	private DLLKagTagSupport dll_kag_tag_support= null;

	private bool			is_disposed_		= false;


	//==============================================================================
	/// <summary>
	/// データのポインタを格納
	/// </summary>
	/// <param name="ptr"></param>
	public KagTagSupport( System.IntPtr ptr )
	{
		dll_ = DLLManager.cm3d2dll;
		if(dll_ == null)
		{
			throw new System.ArgumentNullException();
		}

		dll_kag_tag_support		= dll_.call.kag_tag_support;
		object_ptr_				= ptr;
		result_					= new TJSVariant();
	}


	//==============================================================================
	/// <summary>
	/// デストラクタ
	/// </summary>
	~KagTagSupport()
	{
		Dispose( false );
	}


	//==============================================================================
	public bool IsValid( string tag_name )
	{
		return dll_kag_tag_support.IsValid( object_ptr_, tag_name );
	}


	//==============================================================================
	public TJSVariantRef GetTagProperty( string tag_name )
	{
		// Every call writes into the same scratch variant result_, and the returned reference
		// wraps result_'s native pointer. It therefore reads whatever the latest call stored and
		// must not be used after this support object is disposed.
		DLLTJSVariant.Data data = result_.object_data;

		dll_kag_tag_support.GetTagProperty( object_ptr_, tag_name, ref data );

		return new TJSVariantRef( result_.object_data.object_ptr );
	}


	//==============================================================================
	public ulong GetTagKey()
	{
		// The tag key is what KagScript.CallTag uses to find the handler.
		return dll_kag_tag_support.GetTagKey( object_ptr_ );
	}


	//==============================================================================
	public ulong GetClassUniqueid()
	{
		// The class unique ID selects the KagScript in KagEvent's instance list.
		return dll_kag_tag_support.GetClassUniqueid( object_ptr_ );
	}


	//==============================================================================
	/// <summary>
	/// 解放処理
	/// </summary>
	public void Dispose()
	{
		Dispose( true );

		// Finalization is skipped because the scratch variant has already been released.
		GC.SuppressFinalize( this );
	}


	//==============================================================================
	/// <summary>
	/// 開放処理
	/// </summary>
	/// <param name="is_release_managed_code">manage.code を開放するか</param>
	protected void Dispose( bool is_release_managed_code )
	{
		// When the constructor threw, there is no scratch variant.
		if(is_disposed_ || null == result_)
		{
			return;
		}

		result_.Dispose();

		is_disposed_ = true;
	}

}


//==============================================================================
/// <summary>
/// Kagスクリプトのラップクラス
/// </summary>
public partial class KagScript : IDisposable
{
	private bool						is_disposed_		= false;
	private Cm3D2Dll					dll_				= null;
	private DLLKagScript				dll_kag_script_		= null;
	
	private OnLabelCallBack				on_label_callback_	= null;
	private ReplaceCallBack				replace_callback_	= null;
	private OnScenarioLoadCallBack		on_scenario_load_callback_ = null;



	/// <summary>
	/// Pins the static tag dispatcher; its delegate_object is passed to native AddTag for every
	/// tag, so it must stay allocated as long as any tag is registered.
	/// </summary>
	private DelegateHandleSet<DLLKagScript.KagCallBack>	static_kag_event_call_back_		= new DelegateHandleSet<DLLKagScript.KagCallBack>();
	/// <summary>
	/// These three hold the label, replace and scenario-load dispatchers that the constructor hands
	/// to native code once.
	/// </summary>
	private DelegateHandleSet<DLLKagScript.OnLabelCallBack> static_onlabel_event_call_back_ = new DelegateHandleSet<DLLKagScript.OnLabelCallBack>();
	private DelegateHandleSet<DLLKagScript.ReplaceCallBack> static_replace_event_call_back_ = new DelegateHandleSet<DLLKagScript.ReplaceCallBack>();
	private DelegateHandleSet<DLLKagScript.OnScenarioLoadCallBack> static_onscenarioload_event_call_back_ = new DelegateHandleSet<DLLKagScript.OnScenarioLoadCallBack>();


	private DLLKagScript.Data			data_				= new DLLKagScript.Data();

	/// <summary>
	/// Name of the last tag whose handler returned normally; it stays null until the first one
	/// does.
	/// </summary>
	private string						prev_tag_name_		= null;
	/// <summary>
	/// Handlers keyed by the tag key that native AddTag returned; CallTag looks them up with the
	/// key from KagTagSupport.GetTagKey.
	/// </summary>
	private Dictionary<ulong, TagCallBackData>	tag_callback_list_	= new Dictionary<ulong, TagCallBackData>();



	//==============================================================================
	/// <summary>
	/// Kagタグを受け取るデリゲート
	/// </summary>
	public delegate bool KagTagCallBack( KagTagSupport val_data );
	public delegate void OnLabelCallBack( bool readed );
	public delegate void OnScenarioLoadCallBack( string file_name, string label_name );
	public delegate string ReplaceCallBack( string filename );



	//==============================================================================
	/// <summary>
	/// 登録した内容を保持しておくためのクラス
	/// </summary>
	private class TagCallBackData
	{
		public KagTagCallBack	delegate_object		= null;
		public ulong			target_tag_key		= 0;
		public string			tag_name			= string.Empty;
	};



	//==============================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="tjs_script">kag のスクリプトに使用されるTJSスクリプトエンジンのラップクラス</param>
	public KagScript( TJSScript tjs_script )
	{
		dll_ = DLLManager.cm3d2dll;
		if(dll_ == null)
		{
			throw new System.ArgumentNullException();
		}

		dll_kag_script_ = dll_.call.kag_script;

		DLLTJSScript.Data	tjs_script_data		= tjs_script.object_data;

		// The native script is created first because GetUniqueID reads data_, which Create fills
		// in.
		dll_kag_script_.Create( ref tjs_script_data, ref data_ );

		// Registering with KagEvent before handing out any callback lets the static dispatchers
		// find this instance as soon as native code calls them.
		KagEvent.AddInstance( GetUniqueID(), this );

		// The tag dispatcher is only pinned here; it reaches native code later, through AddTag in
		// AddTagCallBack.
		static_kag_event_call_back_.Create( KagEvent.StaticEventFunction );
		static_onlabel_event_call_back_.Create( KagEvent.StaticOnLabelEventFunction );
		static_replace_event_call_back_.Create( KagEvent.StaticReplaceEventFunction );
		static_onscenarioload_event_call_back_.Create( KagEvent.StaticOnScenarioLoadFunction );
		
		dll_kag_script_.SetOnLabelCallBack( ref data_, static_onlabel_event_call_back_.delegate_object );
		dll_kag_script_.SetReplaceFunction( ref data_, static_replace_event_call_back_.delegate_object );
		dll_kag_script_.SetOnScenarioLoadFunction( ref data_, static_onscenarioload_event_call_back_.delegate_object );
	}


	//==============================================================================
	/// <summary>
	/// デストラクタ
	/// </summary>
	~KagScript()
	{
		// The finalizer runs the same cleanup as Dispose, including the native delete and the
		// KagEvent removal.
		Dispose( false );
	}


	//==============================================================================
	/// <summary>
	/// Tagスタックからラベルスタック分だけ既読フラグを立てる
	/// </summary>
	public void ClearCallStack()
	{
		dll_kag_script_.ClearCallStack( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// Tagに対応する関数(デリゲート)を登録する
	/// </summary>
	/// <param name="tag_name">Tag名</param>
	/// <param name="call_back_function">動作関数</param>
	public void AddTagCallBack( string tag_name, KagTagCallBack call_back_function )
	{
		// GetKey is used for the duplicate test, while the entry is stored under the key AddTag
		// returns. The two keys are expected to match for this test and for RemoveTagCallBack to
		// find the entry.
		ulong tag_key = dll_kag_script_.GetKey( ref data_, tag_name );

		if(!tag_callback_list_.ContainsKey( tag_key ))
		{
			TagCallBackData tag_callback_data = new TagCallBackData();

			// Wrapping Invoke stores a new delegate bound to the caller's one; passing null throws
			// here, before AddTag runs.
			tag_callback_data.delegate_object	= call_back_function.Invoke;
			tag_callback_data.target_tag_key	= dll_kag_script_.AddTag( ref data_, tag_name, static_kag_event_call_back_.delegate_object );
			tag_callback_data.tag_name			= tag_name;

			tag_callback_list_.Add( tag_callback_data.target_tag_key, tag_callback_data );
		}
		else
		{
			// A second registration for the same name is ignored, so the first handler stays in
			// effect.
			UnityEngine.Debug.LogWarning( tag_name + "はすでに登録済みです" );
		}
	}



	public void SetReplaceEvent( ReplaceCallBack call_back_function )
	{
		// Each of these setters keeps a single handler, replacing any earlier one; a null argument
		// throws because Invoke is read from it.
		replace_callback_ = call_back_function.Invoke;
	}



	public void SetOnScenarioLoadEvent( OnScenarioLoadCallBack call_back_function )
	{
		on_scenario_load_callback_ = call_back_function.Invoke;
	}



	public void SetonLabelCallBack( OnLabelCallBack call_back_function )
	{
		on_label_callback_ = call_back_function.Invoke;
	}


	//==============================================================================
	/// <summary>
	/// Tagに対応する関数(デリゲート)を登録を解除する
	/// </summary>
	/// <param name="tag_name">Tag名</param>
	public void RemoveTagCallBack( string tag_name )
	{
		ulong tag_key = dll_kag_script_.GetKey( ref data_, tag_name );

		if(tag_callback_list_.ContainsKey( tag_key ))
		{
			tag_callback_list_.Remove( tag_key );
		}

		// The native tag is removed even when no managed entry existed for this name.
		dll_kag_script_.RemoveTag( ref data_, tag_name );
	}


	//==============================================================================
	/// <summary>
	/// 登録したTagを全て削除
	/// </summary>
	public void RemoveTagCallBackAll()
	{
		foreach(KeyValuePair<ulong, TagCallBackData> data in tag_callback_list_)
		{
			// Native removal uses the stored tag_name, so each registered tag is removed once
			// before the local list is cleared.
			dll_kag_script_.RemoveTag( ref data_, data.Value.tag_name );
		}
		
		tag_callback_list_.Clear();
	}


	//==============================================================================
	/// <summary>
	/// SiglScrで作られたシナリオファイルを読み込む
	/// </summary>
	/// <param name="file_name"></param>
	public void LoadScenario( string file_name )
	{
		dll_kag_script_.LoadScenario( ref data_, file_name );
	}



	public void LoadScenarioString( string scenario_str )
	{
		dll_kag_script_.LoadScenarioString( ref data_, scenario_str );
	}


	//==============================================================================
	/// <summary>
	/// 指定したラベルへ移動
	/// </summary>
	/// <param name="label_name">ジャンプ先のラベル名</param>
	public void GoToLabel( string label_name )
	{
		dll_kag_script_.GoToLabel( ref data_, label_name );
	}


	//==============================================================================
	/// <summary>
	/// 読み込んだシナリオ情報をクリアする
	/// </summary>
	public void ClearScnearioCache()
	{
		dll_kag_script_.ClearScnearioCache( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// キャラ表示やテキスト描画を初期化する
	/// </summary>
	public void TextClear()
	{
		dll_kag_script_.TextClear( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// シナリオを実行
	/// シナリオの実行カーソルが終了するか、ウェイト状態へ移行するかまで実行
	/// </summary>
	/// <returns>実行終了した場合は false</returns>
	public bool Exec()
	{
		return dll_kag_script_.Exec( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// シナリオ実行中かどうか
	/// </summary>
	/// <returns>シナリオ実行中なら true 、ならなければ false を返す</returns>
	public bool IsExecScenario()
	{
		return dll_kag_script_.IsExecScenario( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// 実行カーソルの行数を取得
	/// </summary>
	/// <returns>現在の行数</returns>
	public int GetCurrentLine()
	{
		return dll_kag_script_.GetCurrentLine( ref data_ );
	}


	//==============================================================================
	//特殊Tag
	//==============================================================================
	//==============================================================================
	/// <summary>
	/// ファイルを閲覧終了したかどうかを設定する
	/// </summary>
	/// <param name="file_name">ファイル名</param>
	private void AddFinishFile( string file_name )
	{
		dll_kag_script_.AddFinishFile( ref data_, file_name );
	}


	//==============================================================================
	/// <summary>
	/// 指定のファイルを閲覧終了しているかどうか
	/// </summary>
	/// <param name="file_name">ファイル名</param>
	/// <returns></returns>
	private bool GetFinishFile( string file_name )
	{
		return dll_kag_script_.GetFinishFile( ref data_, file_name );
	}


	//==============================================================================
	/// <summary>
	/// シナリオのラベルを閲覧終了したかどうかを設定する
	/// </summary>
	/// <param name="file_name">ファイル名</param>
	/// <param name="label_name">ラベル名</param>
	private void AddRecordLabel( string file_name, string label_name )
	{
		dll_kag_script_.AddRecordLabel( ref data_, file_name, label_name );
	}


	//==============================================================================
	/// <summary>
	/// シナリオのラベルを閲覧済みかどうか
	/// </summary>
	/// <param name="file_name">ファイル名</param>
	/// <param name="label_name">確認したいラベル名</param>
	private bool GetRecordLabel( string file_name, string label_name )
	{
		return dll_kag_script_.GetRecordLabel( ref data_, file_name, label_name );
	}


	//==============================================================================
	/// <summary>
	/// 情報のシリアライズ
	/// </summary>
	/// <returns>シリアライズした情報</returns>
	public byte[] Serialize()
	{
		// Native code builds the serialized data in its own buffer, which is released again after
		// its bytes are copied.
		System.IntPtr tag_data_ptr = dll_kag_script_.CreateSerializeData( ref data_ );
		uint data_size = dll_kag_script_.GetSerializeDataSize( tag_data_ptr );

		// For a size of 0 the array is empty, and fixed then yields a null pointer for the copy
		// call.
		byte[] tag_data = new byte[data_size];
		unsafe
		{
			// fixed pins the array so the garbage collector cannot move it while native code
			// writes into it.
			fixed( byte* ptr = tag_data ) dll_kag_script_.WriteSerializeData( (System.IntPtr)ptr, tag_data_ptr );
		}
		
		dll_kag_script_.ReleaseSerializeData( tag_data_ptr );

		return tag_data;
	}


	//==============================================================================
	/// <summary>
	/// 情報のデシリアライズ
	/// </summary>
	/// <param name="serialize_data">シリアライズしたバイナリ情報</param>
	public void Deserialize( byte[] serialize_data )
	{
		unsafe
		{
			fixed( byte* ptr = serialize_data ) dll_kag_script_.Deserialize( ref data_, (System.IntPtr)ptr );
		}

		// After native state is restored, the script jumps to the label GetCurrentLabel reports,
		// so execution resumes there.
		GoToLabel( GetCurrentLabel() );
	}

	//==============================================================================
	/// <summary>
	/// ユニークIDの作成
	/// </summary>
	/// <returns></returns>
	public ulong GetUniqueID()
	{
		// The same ID keys this script in KagEvent, so it must come from the same data_ at
		// registration and at removal.
		return dll_kag_script_.GetUniqueID( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// タグ値を設定
	/// </summary>
	/// <param name="tag_key">処理するタグ</param>
	/// <param name="support_class">情報の断片</param>
	/// <returns>処理結果。trueなら継続、falseなら中断します</returns>
	public bool CallTag( ulong tag_key, KagTagSupport support_class )
	{
		if(tag_callback_list_.ContainsKey( tag_key ))
		{
			var tag_callback_data = tag_callback_list_[tag_key];

			bool result		= tag_callback_data.delegate_object.Invoke( support_class );

			// prev_tag_name_ is updated only after the handler returns, so a handler that throws
			// leaves it unchanged.
			prev_tag_name_	= tag_callback_data.tag_name;

			return result;
		}

		// An unregistered tag key returns false, which the native side treats as a halt.
		return false;
	}



	public unsafe void CallReplaceEvent( [In] string filename, IntPtr dest, int dest_size )
	{
		// Without a replace handler, the original file name is written back unchanged.
		string replace_filename = filename;
		if (replace_callback_ != null)
		{
			// A handler that returns null makes Encoding.UTF8.GetBytes throw
			// ArgumentNullException.
			replace_filename = replace_callback_.Invoke( replace_filename );
		}

		// The replacement is written as UTF-8, so a name can need more bytes than it has
		// characters. "a.ks" is 4 bytes, but 10 Japanese characters are 30 bytes. The stream's
		// capacity is dest_size, so a longer name is cut to fit.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes( replace_filename );

		// The stream's length and capacity are both dest_size, so the write starts at dest and
		// never goes past dest + dest_size; a cut can fall inside a multi-byte UTF-8 character.
		UnmanagedMemoryStream dest_stream = new UnmanagedMemoryStream( (byte*)dest.ToPointer(), dest_size, dest_size, FileAccess.Write );
		dest_stream.Write( bytes, 0, Math.Min( bytes.Length, dest_size ) );
	}

	public void OnScenarioLoadEvent( [In] string file_name, [In]string label_name )
	{
		// Both event forwarders do nothing when no handler is set.
		if(on_scenario_load_callback_ != null)
		{
			on_scenario_load_callback_.Invoke( file_name, label_name );
		}
	}

	public void CallOnLabelEvent( bool readed )
	{
		if(on_label_callback_ != null)
		{
			on_label_callback_.Invoke( readed );
		}
	}

	public ulong GetUniqueIDFromBasicKagScriptPtr( System.IntPtr basic_kagscript_ptr )
	{
		// KagEvent calls this on whichever instance it enumerates first, so the lookup depends
		// only on the native pointer, not on this instance's own data_.
		return dll_kag_script_.GetUniqueIDFromBasicKagScriptPtr( basic_kagscript_ptr );
	}


	//==============================================================================
	/// <summary>
	/// 解放処理
	/// </summary>
	public void Dispose()
	{
		Dispose( true );

		GC.SuppressFinalize( this );
	}


	//==============================================================================
	/// <summary>
	/// 開放処理
	/// </summary>
	/// <param name="is_release_managed_code">manage.code を開放するか</param>
	protected void Dispose( bool is_release_managed_code )
	{
		// A script whose constructor threw holds no native script.
		if(is_disposed_ || null == dll_kag_script_)
		{
			return;
		}

		// Tags are removed while the native script still exists, since RemoveTag needs data_.
		RemoveTagCallBackAll();
		// The unique ID is read before Delete because it comes from the native script.
		KagEvent.RemoveInstance( GetUniqueID() );
		static_kag_event_call_back_.Free();
		static_onlabel_event_call_back_.Free();
		static_replace_event_call_back_.Free();
		static_onscenarioload_event_call_back_.Free();

		tag_callback_list_.Clear();

		dll_kag_script_.Delete( ref data_ );

		dll_			= null;
		// Clearing dll_kag_script_ makes later Dispose calls, including the finalizer's, return at
		// the guard.
		dll_kag_script_	= null;
		is_disposed_	= true;
	}


	//==============================================================================
	// property
	//==============================================================================
	//==============================================================================
	/// <summary>
	/// 直前の処理タグ名
	/// </summary>
	public string prev_tag_name
	{ get { return prev_tag_name_; } }
}
