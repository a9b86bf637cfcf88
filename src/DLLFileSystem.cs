/*
 * Binds the native file-system functions to delegate fields. Every call takes the Data handle by
 * ref. One of the two create functions fills that handle and DeleteFileSystem is its counterpart.
 * Between them, folders, archives, auto paths and a base directory are registered, and files are
 * checked for or opened. ConnectFunction must run before any field is used, since each field stays
 * null until ConnectSupport assigns it.
 */
using System;
using System.Runtime.InteropServices;

//===============================================
//!< ファイルシステムAPIクラス
//===============================================
public class DLLFileSystem : DLLClass
{
    //===============================================
    //!< 構造体
    //===============================================
    public struct Data
    {
        /// <summary>
        /// Opaque pointer to the native object; managed code only carries it from call to call.
        /// </summary>
        public IntPtr object_pointer;
    };

    //関数デリゲート
    public struct DelegateType
    {
        /// <summary>
        /// Fills data with a file system over ordinary folders; the sample registers a base
        /// directory and folders on such a system.
        /// </summary>
        public delegate void DLL_FileSystem_CreatemWindowsSystem(ref Data data);
        public delegate void DLL_FileSystem_CreateArchiveSystem(ref Data data);
        public delegate void DLL_FileSystem_DeleteFileSystem(ref Data data);
        /// <summary>
        /// Calls on this class return C# bool, which the marshaller converts from the native
        /// result.
        /// </summary>
        public delegate bool DLL_FileSystem_IsValid(ref Data data);
        public delegate void DLL_FileSystem_AddAutoPathForAllFolder(ref Data data);
        /// <summary>
        /// Paths are marshalled as null-terminated ANSI strings (LPStr), as are all string
        /// parameters in this class.
        /// </summary>
        public delegate bool DLL_FileSystem_AddFolder(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string path);
        public delegate bool DLL_FileSystem_AddArchive(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string path);
        public delegate bool DLL_FileSystem_AddAutoPath(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string path);
        public delegate bool DLL_FileSystem_SetBaseDirectory(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string path);
        /// <summary>
        /// The opened file comes back through the ref result parameter as a DLLFile.Data rather
        /// than as a return value.
        /// </summary>
        public delegate void DLL_FileSystem_GetFile(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string file_name, ref DLLFile.Data result);
        public delegate bool DLL_FileSystem_IsExistentFile(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string file_name);
    };

    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLFileSystem() { }

    //===============================================
    //!< 関数接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Each line hands dll to ConnectSupport with the matching delegate type and receives the
        // field through out.
        ConnectSupport<DelegateType.DLL_FileSystem_CreatemWindowsSystem>(dll, out CreatemWindowsSystem);
        ConnectSupport<DelegateType.DLL_FileSystem_CreateArchiveSystem>(dll, out CreateArchiveSystem);
        ConnectSupport<DelegateType.DLL_FileSystem_DeleteFileSystem>(dll, out DeleteFileSystem);
        ConnectSupport<DelegateType.DLL_FileSystem_IsValid>(dll, out IsValid);
        ConnectSupport<DelegateType.DLL_FileSystem_AddAutoPathForAllFolder>(dll, out AddAutoPathForAllFolder);
        ConnectSupport<DelegateType.DLL_FileSystem_AddFolder>(dll, out AddFolder);
        ConnectSupport<DelegateType.DLL_FileSystem_AddArchive>(dll, out AddArchive);
        ConnectSupport<DelegateType.DLL_FileSystem_AddAutoPath>(dll, out AddAutoPath);
        ConnectSupport<DelegateType.DLL_FileSystem_SetBaseDirectory>(dll, out SetBaseDirectory);
        ConnectSupport<DelegateType.DLL_FileSystem_GetFile>(dll, out GetFile);
        ConnectSupport<DelegateType.DLL_FileSystem_IsExistentFile>(dll, out IsExistentFile);
    }

    //===============================================
    //!< 関数
    //===============================================
    #region //関数

    public DelegateType.DLL_FileSystem_CreatemWindowsSystem CreatemWindowsSystem;
    /// <summary>
    /// Alternative to CreatemWindowsSystem; both fill the same Data shape, so the other calls work
    /// on either kind.
    /// </summary>
    public DelegateType.DLL_FileSystem_CreateArchiveSystem CreateArchiveSystem;
    public DelegateType.DLL_FileSystem_DeleteFileSystem DeleteFileSystem;
    /// <summary>
    /// Fields are called like methods, e.g. IsValid(ref data); a field still null because
    /// ConnectFunction has not run throws NullReferenceException.
    /// </summary>
    public DelegateType.DLL_FileSystem_IsValid IsValid;
    public DelegateType.DLL_FileSystem_AddAutoPathForAllFolder AddAutoPathForAllFolder;
    public DelegateType.DLL_FileSystem_AddFolder AddFolder;
    public DelegateType.DLL_FileSystem_AddArchive AddArchive;
    public DelegateType.DLL_FileSystem_AddAutoPath AddAutoPath;
    public DelegateType.DLL_FileSystem_SetBaseDirectory SetBaseDirectory;
    public DelegateType.DLL_FileSystem_GetFile GetFile;
    public DelegateType.DLL_FileSystem_IsExistentFile IsExistentFile;

    #endregion
}
