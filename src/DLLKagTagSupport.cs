/*
 * Declares delegate signatures for native tag-access functions and binds them from a DLL pack into
 * public fields. Every entry point takes an opaque IntPtr as its first argument. Tag names go in
 * as strings, while list names and list elements come back through buffers that the caller
 * supplies. Until ConnectFunction runs, every field is null.
 */
using System;
using System.Runtime.InteropServices;


//===============================================
//!< TJSが疑似的に使えるタグアクセス用DLLクラス
//===============================================
public class DLLKagTagSupport : DLLClass
{
    //関数デリゲート
    public struct DelegateType
    {
        /// <summary>
        /// With [In] and LPStr, tag_name is sent as a temporary null-terminated ANSI copy that is
        /// not copied back, so the native side must not keep the pointer after the call returns.
        /// </summary>
        public delegate bool DLL_KAG_TAG_IsValid(System.IntPtr ptr,[In][MarshalAs(UnmanagedType.LPStr)] string tag_name);
        public delegate bool DLL_KAG_TAG_GetTagProperty(System.IntPtr ptr,[In] [MarshalAs(UnmanagedType.LPStr)] string tag_name , ref DLLTJSVariant.Data var_data);
        /// <summary>
        /// The key and unique-id getters return ulong, so the native functions must return 64-bit
        /// unsigned values.
        /// </summary>
        public delegate ulong DLL_KAG_TAG_GetTagKey(System.IntPtr ptr);
        public delegate ulong DLL_KAG_TAG_GetClassUniqueid(System.IntPtr ptr);
        public delegate void DLL_KAG_TAG_CreateTagList(System.IntPtr ptr);
        public delegate int DLL_KAG_TAG_GetListCount(System.IntPtr ptr);
        /// <summary>
        /// GetListNameAt and GetListElmAt write into the caller's buffer at dest; dest_buff_size
        /// gives that buffer's capacity, and no selects the entry.
        /// </summary>
        public delegate void DLL_KAG_TAG_GetListNameAt(System.IntPtr ptr,int no ,System.IntPtr dest , int dest_buff_size);
        public delegate void DLL_KAG_TAG_GetListElmAt(System.IntPtr ptr, int no , System.IntPtr dest, int dest_buff_size);
    };

    #region //関数

    public DelegateType.DLL_KAG_TAG_IsValid IsValid;
    public DelegateType.DLL_KAG_TAG_GetTagProperty GetTagProperty;
    public DelegateType.DLL_KAG_TAG_GetTagKey GetTagKey;
    public DelegateType.DLL_KAG_TAG_GetClassUniqueid GetClassUniqueid;
    public DelegateType.DLL_KAG_TAG_CreateTagList CreateTagList;
    public DelegateType.DLL_KAG_TAG_GetListCount GetListCount;
    public DelegateType.DLL_KAG_TAG_GetListNameAt GetListNameAt;
    public DelegateType.DLL_KAG_TAG_GetListElmAt GetListElmAt;
    #endregion


    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLKagTagSupport(){}

    //===============================================
    //!< 関数パックに各関数を詰め込む
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Each generic argument fixes the delegate type that its out field receives from the pack.
        ConnectSupport<DelegateType.DLL_KAG_TAG_IsValid>(dll, out IsValid);
        ConnectSupport<DelegateType.DLL_KAG_TAG_GetTagProperty>(dll, out GetTagProperty);
        ConnectSupport<DelegateType.DLL_KAG_TAG_GetTagKey>(dll, out GetTagKey);
        ConnectSupport<DelegateType.DLL_KAG_TAG_GetClassUniqueid>(dll, out GetClassUniqueid);
        ConnectSupport<DelegateType.DLL_KAG_TAG_CreateTagList>(dll, out CreateTagList);
        ConnectSupport<DelegateType.DLL_KAG_TAG_GetListCount>(dll, out GetListCount);
        ConnectSupport<DelegateType.DLL_KAG_TAG_GetListNameAt>(dll, out GetListNameAt);
        ConnectSupport<DelegateType.DLL_KAG_TAG_GetListElmAt>(dll, out GetListElmAt);
    }
}
