/*
 * Wraps a native TJS2 script engine and lets C# methods be called from scripts. The constructor
 * creates the native engine over an optional file system, registers the instance with
 * TJSFunctionEvent under its unique ID, and pins one static dispatcher that every added function
 * shares. Native code calls that dispatcher, TJSFunctionEvent finds this instance, and
 * CallFunction picks the C# delegate by function name key and passes it the arguments. The Exec
 * and Eval methods run script strings or files, writing the outcome into a result variant when one
 * is given.
 */
using System;
using System.Collections.Generic;


//==============================================================================
/// <summary>
/// TJS2スクリプトエンジンのラップクラス
/// </summary>
public class TJSScript : IDisposable
{
	private Cm3D2Dll					dll_				= null;
	private DLLTJSScript				dll_tjs_script_		= null;
	/// <summary>
	/// Handle to the native engine; Create fills it, and every native call receives it by
	/// reference. KagScript reads it through object_data.
	/// </summary>
	private DLLTJSScript.Data			data_				= new DLLTJSScript.Data();
	/// <summary>
	/// One pinned dispatcher serves all added functions; it must stay allocated while native code
	/// can call any of them.
	/// </summary>
	private DelegateHandleSet<DLLTJSScript.FunctionCallBack>	static_tjs_function_call_back_	= new DelegateHandleSet<DLLTJSScript.FunctionCallBack>();

	/// <summary> 関数を管理するリスト </summary>
	private Dictionary<ulong,
		FunctionCallBackData>			function_callback_list_ = new Dictionary<ulong, FunctionCallBackData>();
	
	private bool						is_disposed_		= false;


	//==============================================================================
	/// <summary>
	/// 呼び出される関数のデリゲートの型
	/// </summary>
	/// <param name="param">引数</param>
	/// <param name="result">関数の戻り値</param>
	public delegate void FunctionCallBack( TJSVariantRef[] param, TJSVariantRef result );


	//==============================================================================
	/// <summary>
	/// 登録した関数を保持しておくためのクラス
	/// </summary>
	private class FunctionCallBackData
	{
		public		FunctionCallBack	delegate_object		= null;
		public		ulong				function_name_key	= 0;
	};



	//==============================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="file_system">スクリプトロードに使用するファイルシステム</param>
	public TJSScript( AFileSystemBase file_system )
	{
		dll_ = DLLManager.cm3d2dll;
		if(dll_ == null)
		{
			throw new System.ArgumentNullException();
		}

		dll_tjs_script_ = dll_.call.tjs_script;
		if(file_system == null)
		{
			// A null file system becomes a handle with a zero object_pointer, so the native engine
			// is created without one.
			DLLFileSystem.Data null_data = new DLLFileSystem.Data();
			null_data.object_pointer = System.IntPtr.Zero;

			dll_tjs_script_.Create( ref null_data, ref data_ );
		}
		else
		{
			DLLFileSystem.Data	file_system_data = file_system.object_data;
			dll_tjs_script_.Create( ref file_system_data, ref data_ );
		}

		// 静的コールバック用メソッドを待避
		TJSFunctionEvent.AddInstance( GetUniqueID(), this );

		// 登録用イベントの構築
		static_tjs_function_call_back_.Create( TJSFunctionEvent.StaticFunction );

		// あとはテストがてら実装してみたTJSの関数をいくつか(´ェ`)v
		AddFunction( "dm", TJSFuncdm );
	}


	//==============================================================================
	/// <summary>
	/// デストラクタ
	/// </summary>
	~TJSScript()
	{
		// The finalizer runs the same cleanup, including the native Delete.
		Dispose( false );
	}


	//==============================================================================
	/// <summary>
	/// TJS2独自のメンバ拡張メソッドを登録する
	/// </summary>
	/// <param name="function_name">関数名</param>
	/// <param name="call_back">呼び出す関数</param>
	public void AddFunction( string function_name, FunctionCallBack call_back )
	{
		// Every function shares the one pinned dispatcher, created in the constructor before any
		// AddFunction call, and the key native AddMemberFunction returns tells them apart in
		// CallFunction. A null call_back throws when Invoke is read, and a key already in the list
		// makes Dictionary.Add throw after the native registration.
		var data	= new FunctionCallBackData();

		// コールバック関数を設定
		data.delegate_object	= call_back.Invoke;
		
		// TJS2に登録
		data.function_name_key	= dll_tjs_script_.AddMemberFunction( ref data_, function_name, static_tjs_function_call_back_.delegate_object );

		// 登録しておく
		function_callback_list_.Add( data.function_name_key, data );
	}


	//==============================================================================
	/// <summary>
	/// 指定したスクリプト文字列を実行
	/// </summary>
	/// <param name="exec_str">実行するスクリプト文字列</param>
	/// <param name="result">実行結果</param>
	public void ExecScript( string exec_str, ref TJSVariant result )
	{
		// result is taken by ref but never reassigned; only its native pointer is passed, so the
		// engine can write the outcome into it.
		dll_tjs_script_.ExecScript( ref data_, exec_str, result.object_data.object_ptr );
	}


	//==============================================================================
	/// <summary>
	/// 指定したスクリプト文字列を実行
	/// </summary>
	/// <param name="exec_str">実行するスクリプト文字列</param>
	public void ExecScript( string exec_str )
	{
		// Passing IntPtr.Zero means no result variant is supplied.
		dll_tjs_script_.ExecScript( ref data_, exec_str, System.IntPtr.Zero );
	}


	//==============================================================================
	/// <summary>
	/// 指定したスクリプトファイルを実行
	/// </summary>
	/// <param name="file">実行するスクリプトファイル</param>
	/// <param name="result">実行結果</param>
	public void ExecScript( AFileBase file, ref TJSVariant result )
	{
		DLLFile.Data	file_data = file.object_data;

		dll_tjs_script_.ExecScriptFile( ref data_, ref file_data, result.object_data.object_ptr );
	}


	//==============================================================================
	/// <summary>
	/// 指定したスクリプトファイルを実行
	/// </summary>
	/// <param name="file">実行するスクリプトファイル</param>
	public void ExecScript( AFileBase file )
	{
		DLLFile.Data	file_data = file.object_data;

		dll_tjs_script_.ExecScriptFile( ref data_, ref file_data, System.IntPtr.Zero );
	}


	//==============================================================================
	/// <summary>
	/// 指定したスクリプトを評価する
	/// ex.EvalStorage("array.clear();1+2+3;array[10]=4;");
	/// </summary>
	/// <param name="eval_str">評価するスクリプト文字列</param>
	/// <param name="result">評価結果</param>
	public void EvalScript( string eval_str, TJSVariant result )
	{
		// The null check means native code never receives a null script string.
		if(eval_str == null)
		{
			eval_str = string.Empty;
		}

		dll_tjs_script_.EvalScript( ref data_, eval_str, result.object_data.object_ptr );
	}


	//==============================================================================
	/// <summary>
	/// 指定したスクリプトを評価する
	/// ex.EvalStorage("array.clear();1+2+3;array[10]=4;");
	/// </summary>
	/// <param name="eval_str">評価するスクリプト文字列</param>
	public void EvalScript( string eval_str )
	{
		if(eval_str == null)
		{
			eval_str = string.Empty;
		}

		dll_tjs_script_.EvalScript( ref data_, eval_str, System.IntPtr.Zero );
	}


	//==============================================================================
	/// <summary>
	/// 指定したスクリプトファイルを評価する
	/// </summary>
	/// <param name="file">評価するスクリプトのファイル</param>
	/// <param name="result">評価結果</param>
	public void EvalScript( AFileBase file, TJSVariant result )
	{
		DLLFile.Data	file_data = file.object_data;

		// Files are evaluated through the same native ExecScriptFile call that
		// ExecScript(AFileBase, ref TJSVariant) uses.
		dll_tjs_script_.ExecScriptFile( ref data_, ref file_data, result.object_data.object_ptr );
	}


	//==============================================================================
	/// <summary>
	/// 指定したスクリプトファイルを評価する
	/// </summary>
	/// <param name="file">評価するスクリプトのファイル</param>
	public void EvalScript( AFileBase file )
	{
		DLLFile.Data	file_data = file.object_data;

		dll_tjs_script_.ExecScriptFile( ref data_, ref file_data, System.IntPtr.Zero );
	}


	//==============================================================================
	/// <summary>
	/// ユニークIDの作成
	/// </summary>
	/// <returns></returns>
	public ulong GetUniqueID()
	{
		// After Dispose, dll_tjs_script_ is null, so this throws NullReferenceException.
		return dll_tjs_script_.GetUniqueID( ref data_ );
	}


	//==============================================================================
	/// <summary>
	/// 関数を呼び出す
	/// </summary>
	/// <param name="param_access">TJSの引数管理クラス</param>
	/// <param name="result_ptr">返し値を格納するアドレス</param>
	public void CallFunction( TJSParamAccess param_access, System.IntPtr result_ptr )
	{
		ulong function_name_key = param_access.GetFunctionNameKey();

		// 登録されていない。
		if(function_callback_list_.ContainsKey( function_name_key ) == false)
		{
			// An unregistered key is reported through NDebug.Assert.
			NDebug.Assert( "関数名キーから関数を特定できませんでした\n function_name_key:" + function_name_key );
		}

		// Each argument is wrapped in its own TJSVariantRef; At checks the index against Size()
		// again on each pass.
		int param_size = param_access.Size();
		TJSVariantRef[] param	= new TJSVariantRef[param_size];

		for(int index = 0; index < param_size; index++)
		{
			param[index] = param_access.At( index );
		}

		// result stays null when native code supplies no result slot, so every FunctionCallBack
		// must accept a null result.
		TJSVariantRef result = null;
		if(result_ptr != System.IntPtr.Zero)
		{
			result = new TJSVariantRef( result_ptr );
		}

		var data = function_callback_list_[ function_name_key ];
		// Example: a script call dm("hi") arrives with one argument and reaches TJSFuncdm with
		// param.Length 1.
		data.delegate_object.Invoke( param, result );
	}



	//==============================================================================
	// Dispose
	//==============================================================================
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
		if(is_disposed_ || null == dll_tjs_script_)
		{
			return;
		}

		// Unregistering from TJSFunctionEvent uses the unique ID, so it must happen before Delete
		// releases the native engine.
		TJSFunctionEvent.RemoveInstance( GetUniqueID() );
		static_tjs_function_call_back_.Free();

		dll_tjs_script_.Delete( ref data_ );

		dll_			= null;
		// With dll_tjs_script_ null, a second Dispose or a finalizer run stops at the guard.
		dll_tjs_script_	= null;
		is_disposed_	= true;
	}



	//==============================================================================
	// TJS2 method
	//==============================================================================
	//==============================================================================
	/// <summary>
	/// メッセージ出力
	/// </summary>
	/// <param name="param">1番目に表示する文字列が格納されています</param>
	/// <param name="result">返し値はありません</param>
	protected void TJSFuncdm( TJSVariantRef[] param, TJSVariantRef result )
	{
		// With no arguments nothing is logged, and result is never written, so the call's TJS
		// result is left as native code set it.
		if(1 <= param.Length)
		{
			// AsString decodes the argument as UTF-8 through the library's shared temporary
			// buffer.
			UnityEngine.Debug.Log( param[0].AsString() );
		}
	}




	//==============================================================================
	// property
	//==============================================================================
	//==============================================================================
	/// <summary>
	/// dll側へのデータ
	/// </summary>
	public DLLTJSScript.Data object_data
	{
		get { return data_; }
	}
}
