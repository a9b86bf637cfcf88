/*
 * Binds a native OGG sound reader. A reader is created over a file system handle and opens a file
 * by name. It reports channel count, sample rate, bits per sample and total sample length, and
 * reads or seeks by sample. The Data handle is passed by ref to every call, and
 * DeleteSoundReaderOGG is the counterpart of the create call. ConnectFunction must run first.
 */
using System;
using System.Runtime.InteropServices;

//===============================================
//!< OGG読み込みAPIクラス
//===============================================
public class DLLSoundReaderOGG : DLLClass
{
    //===============================================
    //!< 構造体
    //===============================================
    public struct Data
    {
        /// <summary>
        /// Opaque native pointer to the reader, carried unchanged from call to call.
        /// </summary>
        public IntPtr object_pointer;
    };

    //関数デリゲート
    public struct DelegateType
    {
        /// <summary>
        /// The file system Data is passed at creation, so that file system must already exist when
        /// the reader is made.
        /// </summary>
        public delegate void DLL_SoundReaderOGG_CreateSoundReaderOGG(ref DLLFileSystem.Data file_system, ref Data data);
        public delegate void DLL_SoundReaderOGG_DeleteSoundReaderOGG(ref Data data);
        public delegate void DLL_SoundReaderOGG_OpenFile(ref Data data, [MarshalAs(UnmanagedType.LPStr)] string file_name);
        public delegate void DLL_SoundReaderOGG_CloseFile(ref Data data);
        /// <summary>
        /// Lets the caller check for an open file before asking for channels, rate or samples.
        /// </summary>
        public delegate bool DLL_SoundReaderOGG_IsOpenFile(ref Data data);
        public delegate int DLL_SoundReaderOGG_GetChannels(ref Data data);
        public delegate int DLL_SoundReaderOGG_GetSampleRate(ref Data data);
        public delegate int DLL_SoundReaderOGG_GetSampleBit(ref Data data);
        /// <summary>
        /// The length comes back as a uint, so values above int.MaxValue need care when converting
        /// to int.
        /// </summary>
        public delegate uint DLL_SoundReaderOGG_GetTotalSampleLengs(ref Data data);
        /// <summary>
        /// dest is a buffer the caller allocates, and dest_length tells the native side how much it
        /// may write there.
        /// </summary>
        public delegate void DLL_SoundReaderOGG_ReadUnity(ref Data data, IntPtr dest, uint dest_length);
        /// <summary>
        /// position is unsigned, so negative offsets cannot be expressed; origin is a plain int
        /// passed through unchanged.
        /// </summary>
        public delegate void DLL_SoundReaderOGG_SeekSample(ref Data data, uint position, int origin);
    };

    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLSoundReaderOGG() { }

    //===============================================
    //!< 関数接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Each line hands dll to ConnectSupport and receives one field through out; fields stay
        // null until this runs.
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_CreateSoundReaderOGG>(dll, out CreateSoundReaderOGG);
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_DeleteSoundReaderOGG>(dll, out DeleteSoundReaderOGG);
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_OpenFile>(dll, out OpenFile);
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_CloseFile>(dll, out CloseFile);
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_IsOpenFile>(dll, out IsOpenFile);
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_GetChannels>(dll, out GetChannels);
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_GetSampleRate>(dll, out GetSampleRate);
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_GetSampleBit>(dll, out GetSampleBit);
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_GetTotalSampleLengs>(dll, out GetTotalSampleLengs);
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_ReadUnity>(dll, out ReadUnity);
        ConnectSupport<DelegateType.DLL_SoundReaderOGG_SeekSample>(dll, out SeekSample);
    }

    //===============================================
    //!< 関数
    //===============================================
    #region //関数

    public DelegateType.DLL_SoundReaderOGG_CreateSoundReaderOGG CreateSoundReaderOGG;
    public DelegateType.DLL_SoundReaderOGG_DeleteSoundReaderOGG DeleteSoundReaderOGG;
    public DelegateType.DLL_SoundReaderOGG_OpenFile OpenFile;
    public DelegateType.DLL_SoundReaderOGG_CloseFile CloseFile;
    public DelegateType.DLL_SoundReaderOGG_IsOpenFile IsOpenFile;
    public DelegateType.DLL_SoundReaderOGG_GetChannels GetChannels;
    public DelegateType.DLL_SoundReaderOGG_GetSampleRate GetSampleRate;
    public DelegateType.DLL_SoundReaderOGG_GetSampleBit GetSampleBit;
    public DelegateType.DLL_SoundReaderOGG_GetTotalSampleLengs GetTotalSampleLengs;
    public DelegateType.DLL_SoundReaderOGG_ReadUnity ReadUnity;
    public DelegateType.DLL_SoundReaderOGG_SeekSample SeekSample;

    #endregion
}
