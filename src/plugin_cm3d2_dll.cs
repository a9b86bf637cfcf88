/*
 * Gathers all native export wrappers behind one object. Its field initializers load the main DLL
 * through MainDllPack and build a ClassSet of twelve DLLClass wrappers. The constructor then
 * connects every wrapper to that DLL. DLLClass.ConnectSupport resolves a delegate by its type name
 * and throws when the lookup yields null. DLLManager holds one static instance: Initialize creates
 * it, cm3d2dll hands it to the wrapper classes, and Finalizer disposes it, after which the loaded
 * DLLs are freed and call returns null.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// DLL連携集約
public class Cm3D2Dll : IDisposable
{
    /// 一時的に使用する固定長バッファサイズ
    public const int kBuffSize = 0x2000;

    /// 解放フラグ
    private bool is_disposed_;

    /// 一時バッファ
    public byte[] tmp_buff = new byte[kBuffSize];
    /// DLL クラス通知
    private ClassSet function_ = new ClassSet();
    /// DLLリスト
    private List<BaseDllPack> dll_list_ = new List<BaseDllPack>();

    /// 本体DLL
    private MainDllPack dll_mgr_ = new MainDllPack();

    /// コンストラクタ
    public Cm3D2Dll()
    {
        StaticDll.UnitySetGraphicsDevice(IntPtr.Zero, 0, 0);

        // Registering the pack here lets Dispose free it and lets call report the instance as
        // live.
        dll_list_.Add(dll_mgr_);

        // 接続
        foreach (var pair in function_.object_list)
        {
            DLLClass obj = pair.Key;
            ClassSet.DLLType type = pair.Value;

            // 本体
            if (ClassSet.DLLType.Main == type)
            {
                // Each wrapper tagged Main binds its exports to the main DLL, and ClassSet tags
                // every wrapper it creates as Main.
                obj.ConnectFunction(dll_mgr_);
            }
        }
    }

    /// common/cross内でcrtを使っているので解放順に注意
    ~Cm3D2Dll()
    {
        this.Dispose(false);
    }

    //================================================================================================================//

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    //================================================================================================================//

    /// 解放
    protected virtual void Dispose(bool is_release_managed_code)
    {
        if (true == is_disposed_)
        {
            return;
        }

        // The wrapper set is dropped only on the explicit Dispose path; the finalizer path leaves
        // managed references alone and only frees the DLLs.
        if (is_release_managed_code)
        {
            function_ = null;
        }

        for (int i = 0; i < dll_list_.Count; ++i)
        {
            if (null != dll_list_[i])
            {
                // Disposing each pack frees its module. Entries are then nulled and the list
                // cleared, so a later pass finds nothing.
                dll_list_[i].Dispose();
            }
            dll_list_[i] = null;
        }
        dll_list_.Clear();

        is_disposed_ = true;
    }

    /// Export dll関数群
    public ClassSet call
    {
        // Returns null once Dispose has emptied dll_list_ on either disposal path, even though the
        // finalizer path keeps function_.
        get { return (dll_list_.Count > 0) ? function_ : null; }
    }

    /// Export dll関数群
    public class ClassSet
    {
        public enum DLLType
        {
            /// 本体Export関数
            Main,
        }

        private DLLFileSystem file_system_;
        private DLLFile file_;
        private DLLColorPalette color_palette_;
        private DLLCsvParser csv_parser_;
        private DLLTJSVariant tjs_variant_;
        private DLLTJSScript tjs_script_;
        private DLLTJSParamAccess tjs_param_access_;
        private DLLKagTagSupport kag_tag_support_;
        private DLLKagScript kag_script_;
        private DLLSoundReaderOGG sound_reader_ogg_;
        private DLLNativeArray native_array_;
        private DLLPluginData plugin_data_;

        /// アクセスできるオブジェクトリスト
        public List<KeyValuePair<DLLClass, ClassSet.DLLType>> object_list
            = new List<KeyValuePair<DLLClass, ClassSet.DLLType>>();

        /// <summary>
        /// object_list keeps this creation order, and the Cm3D2Dll constructor connects the
        /// wrappers in the same order.
        /// </summary>
        public ClassSet()
        {
            // 作成
            Create(ref file_system_, ClassSet.DLLType.Main);
            Create(ref file_, ClassSet.DLLType.Main);
            Create(ref color_palette_, ClassSet.DLLType.Main);
            Create(ref csv_parser_, ClassSet.DLLType.Main);
            Create(ref tjs_variant_, ClassSet.DLLType.Main);
            Create(ref tjs_script_, ClassSet.DLLType.Main);
            Create(ref tjs_param_access_, ClassSet.DLLType.Main);
            Create(ref kag_tag_support_, ClassSet.DLLType.Main);
            Create(ref kag_script_, ClassSet.DLLType.Main);
            Create(ref sound_reader_ogg_, ClassSet.DLLType.Main);
            Create(ref native_array_, ClassSet.DLLType.Main);
            Create(ref plugin_data_, ClassSet.DLLType.Main);
        }

        /// <summary>
        /// The new() constraint lets one method build every wrapper type. Each instance is stored
        /// with its DLL type so the owner knows which DLL to connect it to.
        /// </summary>
        private void Create<Type>(ref Type dest, ClassSet.DLLType dll_type) where Type : DLLClass, new()
        {
            dest = new Type();

            // 保管
            object_list.Add(new KeyValuePair<DLLClass, ClassSet.DLLType>(dest, dll_type));
        }

        /// ファイルシステムアクセス
        public DLLFileSystem file_system
        {
            get { return file_system_; }
        }

        /// ファイルアクセス
        public DLLFile file
        {
            get { return file_; }
        }

        /// カラーパレットアクセス
        public DLLColorPalette color_palette
        {
            get { return color_palette_; }
        }

        /// CSVパーサーアクセス
        public DLLCsvParser csv_parser
        {
            get { return csv_parser_; }
        }

        /// TJSバリアントアクセス
        public DLLTJSVariant tjs_variant
        {
            get { return tjs_variant_; }
        }

        /// TJSスクリプトアクセス
        public DLLTJSScript tjs_script
        {
            get { return tjs_script_; }
        }

        /// TJSパラメータアクセス
        public DLLTJSParamAccess tjs_param_access
        {
            get { return tjs_param_access_; }
        }

        /// KAGタグサポートアクセス
        public DLLKagTagSupport kag_tag_support
        {
            get { return kag_tag_support_; }
        }

        /// KAGスクリプトアクセス
        public DLLKagScript kag_script
        {
            get { return kag_script_; }
        }

        /// OGGリーダーアクセス
        public DLLSoundReaderOGG sound_reader_ogg
        {
            get { return sound_reader_ogg_; }
        }

        /// native配列アクセス
        public DLLNativeArray native_array
        {
            get { return native_array_; }
        }

        /// プラグインデータアクセス
        public DLLPluginData plugin_data
        {
            get { return plugin_data_; }
        }
    }
}

/// DLLの関数群
public abstract class DLLClass
{
    /// 外部DLLとのアクセス通路接続命令
    abstract public void ConnectFunction(BaseDllPack dll);

    /// エラーコード
    public enum ErrorCode
    {
        Failed = 0,
        OK = 1,
        /// 使用するテクスチャの不正
        TextureFormatFraud = 2,
    }

    /// 無効
    protected DLLClass()
    {
    }

    /// 接続補助
    protected void ConnectSupport<T>(BaseDllPack dll, out T dest) where T : class
    {
        // The export is looked up under the delegate type's name, so each delegate type must be
        // named exactly like its export. A lookup that yields null becomes an
        // ArgumentNullException here, rather than a null delegate left in place.
        dll.GetProcDelegate<T>(out dest, typeof(T).Name);
        if (null == dest)
        {
            throw new ArgumentNullException();
        }
    }
}

/// Dllマネージャー
public class DLLManager
{
    /// DLL
    private static Cm3D2Dll dll_;

    /// コンストラクタ 非実装
    public DLLManager()
    {
    }

    /// cm3d2.dllアクセス
    public static Cm3D2Dll cm3d2dll
    {
        get { return dll_; }
    }

    /// 初期化
    static public void Initialize()
    {
        // Must run before CsvParser, SoundReaderOGG, PluginData or ColorEdit is used, since they
        // read cm3d2dll and fail while it is null.
        dll_ = new Cm3D2Dll();
    }

    /// 終了
    static public void Finalizer()
    {
        // Expects Initialize to have run first; afterwards cm3d2dll returns null until Initialize
        // is called again.
        dll_.Dispose();
        dll_ = null;
    }
}
