/*
 * ACsvParser declares the cell-reading interface and routes both Dispose() and the finalizer into
 * one Dispose(bool) override. CsvParser implements it over a native CSV parser: the constructor
 * creates the native object, Open loads a file into it, and the getters read cells by x and y
 * index. Each getter first checks the native pointer and returns a default (null, empty, zero,
 * false or Vector3.zero) when it is zero. So after disposal, or if creation returned zero, callers
 * get defaults instead of a native call. Binary and string cells are fetched in two steps: size
 * first, then copy.
 */
using System;
using System.Globalization;

using UnityEngine;

/// CSVパーサー基礎
public abstract class ACsvParser : IDisposable
{
    /// 解放フラグ
    protected bool is_disposed_;

    /// 有効判定
    abstract public bool IsValid();
    /// バイナリ抽出
    abstract public byte[] GetCellAsBinary(int cell_x, int cell_y);
    /// 文字抽出
    abstract public string GetCellAsString(int cell_x, int cell_y);
    /// 整数抽出
    abstract public int GetCellAsInteger(int cell_x, int cell_y);
    /// ブール抽出
    abstract public bool GetCellBool(int cell_x, int cell_y);
    /// 実数抽出
    abstract public float GetCellAsReal(int cell_x, int cell_y);

    /// 上限取得
    abstract public int max_cell_x
    { get; }

    /// 上限取得
    abstract public int max_cell_y
    { get; }

    /// セル内にデータが存在するかを判定
    abstract public bool IsCellToExistData(int cell_x, int cell_y);

    /// 解放処理
    abstract protected void Dispose(bool is_release_managed_code);


    protected ACsvParser()
    {

    }

    /// 解放待ちデストラクタ
    ~ACsvParser()
    {
        // Runs only when Dispose() was not called, since Dispose() suppresses finalization; false
        // marks the finalizer path.
        this.Dispose(false);
    }

    //================================================================================================================//

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}

/// CSVパーサー補助
public class CsvParser : ACsvParser
{
    /// DLL
    private Cm3D2Dll dll_;
    /// アクセス用DLL
    private DLLCsvParser dll_csv_parser_;

    /// CSVパーサークラスポインタ
    private IntPtr class_ptr_;

    /// コンストラクタ
    public CsvParser()
    {
        // Throws when DLLManager has not been initialised.
        dll_ = DLLManager.cm3d2dll;
        if (null == dll_)
        {
            throw new System.ArgumentNullException();
        }

        dll_csv_parser_ = dll_.call.csv_parser;

        // If creation returns zero, every getter takes its default branch.
        class_ptr_ = dll_csv_parser_.CreateCsvParser();
    }

    /// ファイルを開く
    public bool Open(AFileBase file)
    {
        // An invalid file or parser returns false without touching the native parser.
        if (IntPtr.Zero == class_ptr_ || false == file.IsValid())
        {
            return false;
        }

        return dll_csv_parser_.Open(class_ptr_, file.object_data.object_pointer);
    }

    //================================================================================================================//

    /// 有効判定
    public override bool IsValid()
    {
        if (IntPtr.Zero == class_ptr_)
        {
            return false;
        }

        return dll_csv_parser_.IsValid(class_ptr_);
    }

    /// バイナリ抽出
    public override unsafe byte[] GetCellAsBinary(int cell_x, int cell_y)
    {
        if (IntPtr.Zero == class_ptr_)
        {
            return null;
        }

        // Asks the native side for the cell's byte size first. A size of zero or less returns null
        // rather than an empty array.
        var array_size = dll_csv_parser_.GetDataSizeBinary(class_ptr_, cell_x, cell_y);
        if (0 >= array_size)
        {
            return null;
        }

        var dest = new byte[array_size];

        fixed (byte* dest_ptr = dest)
        {
            // The buffer size is passed along with the pinned pointer.
            dll_csv_parser_.GetCellAsBinary(class_ptr_, cell_x, cell_y, new IntPtr(dest_ptr), array_size);
        }

        return dest;
    }

    /// 文字抽出
    public override unsafe string GetCellAsString(int cell_x, int cell_y)
    {
        if (IntPtr.Zero == class_ptr_)
        {
            return String.Empty;
        }

        // Same size-then-copy scheme as GetCellAsBinary, except that a missing or empty cell gives
        // String.Empty.
        int array_size = dll_csv_parser_.GetDataSizeString(class_ptr_, cell_x, cell_y);
        if (0 >= array_size)
        {
            return String.Empty;
        }

        byte[] tmp = new byte[array_size];
        fixed (byte* tmp_ptr = tmp)
        {
            dll_csv_parser_.GetCellAsString(class_ptr_, cell_x, cell_y, new IntPtr(tmp_ptr), array_size);
        }

        // The raw bytes are decoded with NUty.ReadAsShiftJis.
        return NUty.ReadAsShiftJis(tmp);
    }

    /// 整数抽出
    public override int GetCellAsInteger(int cell_x, int cell_y)
    {
        if (IntPtr.Zero == class_ptr_)
        {
            return 0;
        }

        return dll_csv_parser_.GetCellAsInteger(class_ptr_, cell_x, cell_y);
    }

    /// ブール抽出
    public override bool GetCellBool(int cell_x, int cell_y)
    {
        if (IntPtr.Zero == class_ptr_)
        {
            return false;
        }

        return dll_csv_parser_.GetCellBool(class_ptr_, cell_x, cell_y);
    }

    /// 実数抽出
    public override float GetCellAsReal(int cell_x, int cell_y)
    {
        if (IntPtr.Zero == class_ptr_)
        {
            return 0f;
        }

        return dll_csv_parser_.GetCellAsReal(class_ptr_, cell_x, cell_y);
    }

    //================================================================================================================//

    /// 指定したセルからVector3の値を取得。
    public Vector3 GetCellAsVector3(int cell_x, int cell_y, char separator = ',')
    {
        if (IntPtr.Zero == class_ptr_)
        {
            return Vector3.zero;
        }

        // Reads the cell as text and splits it on separator, so "1.5,2,-3" gives (1.5, 2, -3). An
        // empty cell gives Vector3.zero.
        string str = GetCellAsString(cell_x, cell_y);
        if (String.IsNullOrEmpty(str))
        {
            return Vector3.zero;
        }

        var array = str.Split(separator);
        NDebug.Assert(3 == array.Length, "Vector3形式ではありません");

        // The data's decimal separator is '.', whatever the current culture.
        return new Vector3(float.Parse(array[0], CultureInfo.InvariantCulture), float.Parse(array[1], CultureInfo.InvariantCulture), float.Parse(array[2], CultureInfo.InvariantCulture));
    }

    //================================================================================================================//

    /// セル内にデータが存在するかを判定
    public override bool IsCellToExistData(int cell_x, int cell_y)
    {
        if (IntPtr.Zero == class_ptr_)
        {
            return false;
        }

        return dll_csv_parser_.IsCellToExistData(class_ptr_, cell_x, cell_y);
    }

    /// X上限取得
    public override int max_cell_x
    {
        // Both bounds report zero without a native parser, so loops up to them run no iterations.
        get { return (IntPtr.Zero == class_ptr_) ? 0 : dll_csv_parser_.GetMaxCellX(class_ptr_); }
    }

    /// Y上限取得
    public override int max_cell_y
    {
        get { return (IntPtr.Zero == class_ptr_) ? 0 : dll_csv_parser_.GetMaxCellY(class_ptr_); }
    }

    //================================================================================================================//

    /// 解放
    protected override unsafe void Dispose(bool is_release_managed_code)
    {
        if (true == is_disposed_)
        {
            return;
        }

        // After disposal the pointer is zero, so the accessors return their defaults.
        if (IntPtr.Zero != class_ptr_)
        {
            dll_csv_parser_.DeleteCsvParser(class_ptr_);
        }
        class_ptr_ = IntPtr.Zero;
        dll_ = null;
        dll_csv_parser_ = null;

        is_disposed_ = true;
    }
}
