/*
 * Decodes an OGG file through the native reader, keeping the reader's state in data_, which is
 * passed by ref to every native call. The constructor creates a reader bound to a file system's
 * data. OpenFile opens a file and caches its channel count, sample rate, bit depth and total
 * sample count. Read fills a float buffer and Seek moves the stream, and both do nothing unless
 * the reader is live and a file is open. The expected order is construct, OpenFile, Read or Seek,
 * CloseFile, then Dispose.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

/// OGG読み込み補助
public class SoundReaderOGG : IDisposable
{
    /// DLL
    private Cm3D2Dll dll_;
    /// アクセス用DLL
    private DLLSoundReaderOGG dll_reader_ogg_;
    /// 解放フラグ
    private bool is_disposed_;
    /// 再生チャンネル
    private int channels_;
    /// サンプリングレート
    private int sample_rate_;
    /// サンプリングに使用したビット数
    private int sample_bit_;
    /// サンプリングの総数
    private uint total_sample_length_;

    /// ストレージオブジェクトデータ
    private DLLSoundReaderOGG.Data data_ = new DLLSoundReaderOGG.Data();

    /// コンストラクタ
    public SoundReaderOGG(AFileSystemBase file_system)
    {
        // Throws when DLLManager has not been initialised, before any native reader exists.
        dll_ = DLLManager.cm3d2dll;
        if (null == dll_)
        {
            throw new System.ArgumentNullException();
        }

        dll_reader_ogg_ = dll_.call.sound_reader_ogg;

        DLLFileSystem.Data tmp_data = file_system.object_data;
        dll_reader_ogg_.CreateSoundReaderOGG(ref tmp_data, ref data_);
    }

    /// 解放待ちデストラクタ
    ~SoundReaderOGG()
    {
        Dispose(false);
    }

    /// ファイルを開く
    public void OpenFile(string file_name)
    {
        dll_reader_ogg_.OpenFile(ref data_, file_name);

        // Format values are read only after opening and stay cached until the next OpenFile.
        // Before any open, the properties return zero.
        channels_ = dll_reader_ogg_.GetChannels(ref data_);
        sample_rate_ = dll_reader_ogg_.GetSampleRate(ref data_);
        sample_bit_ = dll_reader_ogg_.GetSampleBit(ref data_);
        total_sample_length_ = dll_reader_ogg_.GetTotalSampleLengs(ref data_);

        // Only 16-bit samples are expected.
        NDebug.Assert(16 == sample_bit_, "sound error.\n sample bit 8!!");
    }

    /// ファイルを閉じる
    public void CloseFile()
    {
        dll_reader_ogg_.CloseFile(ref data_);
    }

    /// バッファに読みこむ
    public unsafe void Read(float[] dest)
    {
        // Disposal is checked before IsOpenFile, so a disposed reader returns without using the
        // cleared DLL reference. An empty buffer also returns early.
        if (0 >= dest.Length || is_disposed_ || false == IsOpenFile())
        {
            return;
        }

        fixed(float* ptr = dest)
        {
            // The length passed is the element count of dest.
            dll_reader_ogg_.ReadUnity(ref data_, new IntPtr(ptr), (uint)dest.Length);
        }
    }

    /// 状態取得
    public bool IsOpenFile()
    {
        return dll_reader_ogg_.IsOpenFile(ref data_);
    }

    /// ストリームのポジションを変更する
    public void Seek(int new_position)
    {
        // Same guard order as Read: disposal first, then the open-file check.
        if (is_disposed_ || false == IsOpenFile())
        {
            return;
        }

        dll_reader_ogg_.SeekSample(ref data_, (uint)new_position, 1);
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// 解放
    protected void Dispose(bool is_release_managed_code)
    {
        // A reader whose constructor threw before taking the DLL has nothing to delete.
        if (true == is_disposed_ || null == dll_reader_ogg_)
        {
            return;
        }

        dll_reader_ogg_.DeleteSoundReaderOGG(ref data_);

        dll_ = null;
        dll_reader_ogg_ = null;

        is_disposed_ = true;
    }

    /// 再生チャンネル
    public int channels
    {
        get { return channels_; }
    }

    /// サンプリングレート
    public int sample_rate
    {
        get{ return sample_rate_; }
    }

    /// サンプリングに使用したビット数
    public int sample_bit
    {
        get { return sample_bit_; }
    }

    /// サンプリングの総数
    public uint sample_length
    {
        get { return total_sample_length_; }
    }
}
