//===============================================
//!< DLLの色置き換えAPI情報クラス
//===============================================
public class DLLColorPalette : DLLClass
{
    //===============================================
    //!< 構造体
    //===============================================
    public struct DllHslParam
    {
        /// <summary>
        /// The four ints follow declaration order, which is the default sequential layout for C#
        /// structs, so the native struct must declare brightness, contrast, hue and sat in this
        /// same order as 32-bit integers.
        /// </summary>
        public int brightness;
        public int contrast;
        public int hue;
        public int sat;
    };

    /// <summary>
    /// Rect is passed by ref to the Rect variants, so its four 32-bit fields must match the native
    /// rectangle field for field, in this order.
    /// </summary>
    public struct Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    };

    //===============================================
    //!< 構造体
    //===============================================
    public struct DelegateType
    {
        /// <summary>
        /// Each delegate mirrors one native signature, and every struct argument is passed by ref,
        /// so it is marshaled as a pointer to the struct.
        /// </summary>
        public delegate void DLL_Color_WriteColorTableToTexture(System.IntPtr device, ref DllHslParam hsl_param, System.IntPtr dest_texture_ptr);
        /// <summary>
        /// The Shadow variants add a second DllHslParam and an int threshold right after the first
        /// parameter set.
        /// </summary>
        public delegate void DLL_Color_WriteColorShadowTableToTexture(System.IntPtr device, ref DllHslParam hsl_param, ref DllHslParam hsl_shadow_param, int shadow_threshold, System.IntPtr dest_texture_ptr);
        public delegate void DLL_Color_ConvertColor(System.IntPtr device_data, ref DllHslParam hsl_param, System.IntPtr pixel_data, System.IntPtr dest_texture_ptr);
        /// <summary>
        /// The Rect variants insert a ref Rect just before dest_texture_ptr, and otherwise keep the
        /// argument order of their non-Rect forms.
        /// </summary>
        public delegate void DLL_Color_ConvertColorRect(System.IntPtr device_data, ref DllHslParam hsl_param, System.IntPtr pixel_data, ref Rect rect, System.IntPtr dest_texture_ptr);
        public delegate void DLL_Color_ConvertColorShadow(System.IntPtr device_data, ref DllHslParam hsl_param, ref DllHslParam hsl_shadow_param, int shadow_threshold, System.IntPtr pixel_data, System.IntPtr dest_texture_ptr);
        public delegate void DLL_Color_ConvertColorShadowRect(System.IntPtr device_data, ref DllHslParam hsl_param, ref DllHslParam hsl_shadow_param, int shadow_threshold, System.IntPtr pixel_data, ref Rect rect, System.IntPtr dest_texture_ptr);
        /// <summary>
        /// This is the only entry point that returns a value, an ErrorCode; every other delegate
        /// here returns void.
        /// </summary>
        public delegate ErrorCode DLL_Color_CreateByteDataFromTexture(System.IntPtr device, System.IntPtr texture_ptr, System.IntPtr dest);
    }

    #region //関数
    public DelegateType.DLL_Color_WriteColorTableToTexture WriteColorTableToTexture;
    public DelegateType.DLL_Color_WriteColorShadowTableToTexture WriteColorShadowTableToTexture;
    public DelegateType.DLL_Color_ConvertColor ConvertColor;
    public DelegateType.DLL_Color_ConvertColorRect ConvertColorRect;
    public DelegateType.DLL_Color_ConvertColorShadow ConvertColorShadow;
    public DelegateType.DLL_Color_ConvertColorShadowRect ConvertColorShadowRect;
    public DelegateType.DLL_Color_CreateByteDataFromTexture CreateByteDataFromTexture;
    #endregion

    
    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLColorPalette() { }

    //===============================================
    //!< 接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Each call's generic argument names a delegate type, and its out field receives the
        // result, so every field is assigned here; before this runs, invoking a field throws
        // NullReferenceException because it is still null.
        ConnectSupport<DelegateType.DLL_Color_WriteColorTableToTexture>(dll, out WriteColorTableToTexture);
        ConnectSupport<DelegateType.DLL_Color_WriteColorShadowTableToTexture>(dll, out WriteColorShadowTableToTexture);
        ConnectSupport<DelegateType.DLL_Color_ConvertColor>(dll, out ConvertColor);
        ConnectSupport<DelegateType.DLL_Color_ConvertColorRect>(dll, out ConvertColorRect);
        ConnectSupport<DelegateType.DLL_Color_ConvertColorShadow>(dll, out ConvertColorShadow);
        ConnectSupport<DelegateType.DLL_Color_ConvertColorShadowRect>(dll, out ConvertColorShadowRect);
        ConnectSupport<DelegateType.DLL_Color_CreateByteDataFromTexture>(dll, out CreateByteDataFromTexture);
    }
}
