/*
 * Wraps a native file API as delegate fields that ConnectFunction binds from a DLL pack. Every
 * entry point takes a Data struct by ref, and that struct's single IntPtr is the native object, so
 * the native side can read or rewrite the pointer in place. Offsets and sizes travel as 64-bit
 * long values.
 */
using System;

//===============================================
//!< ファイルAPIクラス
//===============================================
public class DLLFile : DLLClass
{
    //===============================================
    //!< 構造体
    //===============================================
    public struct Data
    {
        /// <summary>
        /// As the only field, this pointer gives Data the size and layout of one pointer on the
        /// native side.
        /// </summary>
        public IntPtr object_pointer;
    };

    //関数デリゲート
    public struct DelegateType
    {
        public delegate bool DLL_File_IsValid(ref Data data);
        public delegate bool DLL_File_SetSeek(ref Data data, long seek, bool absolute_move);
        /// <summary>
        /// read_size and the returned count are both 64-bit long values, so the native counterparts
        /// must use 64-bit integers.
        /// </summary>
        public delegate long DLL_File_Read(ref Data data, IntPtr dest, long read_size);
        public delegate long DLL_File_GetTell(ref Data data);
        public delegate long DLL_File_GetSize(ref Data data);
        public delegate void DLL_File_CloseFile(ref Data obj);
    };

    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLFile() { }

    //===============================================
    //!< 関数接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        ConnectSupport<DelegateType.DLL_File_IsValid>(dll, out IsValid);
        ConnectSupport<DelegateType.DLL_File_SetSeek>(dll, out SetSeek);
        ConnectSupport<DelegateType.DLL_File_Read>(dll, out Read);
        ConnectSupport<DelegateType.DLL_File_GetTell>(dll, out GetTell);
        ConnectSupport<DelegateType.DLL_File_GetSize>(dll, out GetSize);
        // Unlike the other fields, Close does not share its name with its delegate type,
        // DLL_File_CloseFile.
        ConnectSupport<DelegateType.DLL_File_CloseFile>(dll, out Close);
    }

    //===============================================
    //!< 関数
    //===============================================
    #region //関数

    public DelegateType.DLL_File_IsValid IsValid;
    public DelegateType.DLL_File_SetSeek SetSeek;
    public DelegateType.DLL_File_Read Read;
    public DelegateType.DLL_File_GetTell GetTell;
    public DelegateType.DLL_File_GetSize GetSize;
    public DelegateType.DLL_File_CloseFile Close;

    #endregion
}
