//===============================================
//!< パラム情報にアクセスする関数が纏められているクラス
//===============================================
public class DLLTJSParamAccess : DLLClass
{
    //関数デリゲート
    public struct DelegateType
    {
        /// <summary>
        /// Every entry point takes the same opaque IntPtr first. Size returns an int, and At takes
        /// an int index and returns another IntPtr that the caller receives as a raw pointer.
        /// </summary>
        public delegate int DLL_TJS_ParamAccess_Size(System.IntPtr ptr);
        public delegate System.IntPtr DLL_TJS_ParamAccess_At(System.IntPtr ptr, int num);
        /// <summary>
        /// Both of these getters return ulong, so their native counterparts must return 64-bit
        /// unsigned integers.
        /// </summary>
        public delegate ulong DLL_TJS_ParamAccess_GetClassUniqueId(System.IntPtr ptr);
        public delegate ulong DLL_TJS_ParamAccess_GetNameKey(System.IntPtr ptr);
    };

    #region //関数

    public DelegateType.DLL_TJS_ParamAccess_Size Size;
    public DelegateType.DLL_TJS_ParamAccess_At At;
    public DelegateType.DLL_TJS_ParamAccess_GetClassUniqueId GetClassUniqueId;
    public DelegateType.DLL_TJS_ParamAccess_GetNameKey GetNameKey;

    #endregion

    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLTJSParamAccess() { }

    //===============================================
    //!< 関数接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Binds the four fields from the pack; until this runs they are null, and invoking one
        // throws NullReferenceException.
        ConnectSupport<DelegateType.DLL_TJS_ParamAccess_Size>(dll, out Size);
        ConnectSupport<DelegateType.DLL_TJS_ParamAccess_At>(dll, out At);
        ConnectSupport<DelegateType.DLL_TJS_ParamAccess_GetClassUniqueId>(dll, out GetClassUniqueId);
        ConnectSupport<DelegateType.DLL_TJS_ParamAccess_GetNameKey>(dll, out GetNameKey);
    }
}
