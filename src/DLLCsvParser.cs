/*
 * Holds one delegate field per native CSV-parser entry point and binds all of them from a DLL pack
 * in ConnectFunction. Each entry point other than CreateCsvParser takes an opaque IntPtr handle as
 * obj_ptr, of the kind that CreateCsvParser returns. Cell access is addressed by the integer pair
 * cell_x and cell_y. Text and binary results are copied into buffers that the caller supplies.
 * Until ConnectFunction runs, every field is null, and invoking one throws NullReferenceException.
 */
using System;

//===============================================
//!< CSVパーサ関連API
//===============================================
public class DLLCsvParser : DLLClass
{
    //===============================================
    //!< 構造体
    //===============================================
    public struct DelegateType
    {
        /// <summary>
        /// CreateCsvParser is the only delegate without a handle argument; the IntPtr it returns is
        /// what the others take as obj_ptr.
        /// </summary>
        public delegate IntPtr DLL_CSV_CreateCsvParser();
        public delegate void DLL_CSV_DeleteCsvParser(IntPtr obj_ptr);
        /// <summary>
        /// A bool return from these delegates uses default bool marshaling, a 4-byte value, so the
        /// native functions must return a 32-bit boolean.
        /// </summary>
        public delegate bool DLL_CSV_Open(IntPtr obj_ptr, IntPtr file_obj_ptr);
        /// <summary>
        /// The binary and string getters write into the caller's buffer at dest, and dest_buff_size
        /// tells the native side that buffer's capacity; the matching GetDataSize delegates take
        /// the same cell coordinates.
        /// </summary>
        public delegate void DLL_CSV_GetCellAsBinary(IntPtr obj_ptr, int cell_x, int cell_y, IntPtr dest, int dest_buff_size);
        public delegate void DLL_CSV_GetCellAsString(IntPtr obj_ptr, int cell_x, int cell_y, IntPtr dest, int dest_buff_size);
        public delegate bool DLL_CSV_GetCellBool(IntPtr obj_ptr, int cell_x, int cell_y);
        public delegate int DLL_CSV_GetCellAsInteger(IntPtr obj_ptr, int cell_x, int cell_y);
        public delegate float DLL_CSV_GetCellAsReal(IntPtr obj_ptr, int cell_x, int cell_y);
        public delegate int DLL_CSV_GetDataSizeBinary(IntPtr obj_ptr, int cell_x, int cell_y);
        public delegate int DLL_CSV_GetDataSizeString(IntPtr obj_ptr, int cell_x, int cell_y);
        public delegate bool DLL_CSV_IsCellToExistData(IntPtr obj_ptr, int cell_x, int cell_y);
        public delegate bool DLL_CSV_IsValid(IntPtr obj_ptr);
        /// <summary>
        /// GetMaxCellX and GetMaxCellY read their bounds from the handle alone. Whether a bound is
        /// a count or a highest index is decided natively, and that matters when looping over
        /// cell_x and cell_y.
        /// </summary>
        public delegate int DLL_CSV_GetMaxCellX(IntPtr obj_ptr);
        public delegate int DLL_CSV_GetMaxCellY(IntPtr obj_ptr);
    };

    #region //関数

    public DelegateType.DLL_CSV_CreateCsvParser CreateCsvParser;
    public DelegateType.DLL_CSV_DeleteCsvParser DeleteCsvParser;
    public DelegateType.DLL_CSV_Open Open;
    public DelegateType.DLL_CSV_GetCellAsBinary GetCellAsBinary;
    public DelegateType.DLL_CSV_GetCellAsString GetCellAsString;
    public DelegateType.DLL_CSV_GetCellBool GetCellBool;
    public DelegateType.DLL_CSV_GetCellAsInteger GetCellAsInteger;
    public DelegateType.DLL_CSV_GetCellAsReal GetCellAsReal;
    public DelegateType.DLL_CSV_GetDataSizeBinary GetDataSizeBinary;
    public DelegateType.DLL_CSV_GetDataSizeString GetDataSizeString;
    public DelegateType.DLL_CSV_IsCellToExistData IsCellToExistData;
    public DelegateType.DLL_CSV_IsValid IsValid;
    public DelegateType.DLL_CSV_GetMaxCellX GetMaxCellX;
    public DelegateType.DLL_CSV_GetMaxCellY GetMaxCellY;

    #endregion

    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLCsvParser() { }


    //===============================================
    //!< 接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Binds all fourteen fields in declaration order; each generic argument selects the
        // delegate type that its out field receives.
        ConnectSupport<DelegateType.DLL_CSV_CreateCsvParser>(dll, out CreateCsvParser);
        ConnectSupport<DelegateType.DLL_CSV_DeleteCsvParser>(dll, out DeleteCsvParser);
        ConnectSupport<DelegateType.DLL_CSV_Open>(dll, out Open);
        ConnectSupport<DelegateType.DLL_CSV_GetCellAsBinary>(dll, out GetCellAsBinary);
        ConnectSupport<DelegateType.DLL_CSV_GetCellAsString>(dll, out GetCellAsString);
        ConnectSupport<DelegateType.DLL_CSV_GetCellBool>(dll, out GetCellBool);
        ConnectSupport<DelegateType.DLL_CSV_GetCellAsInteger>(dll, out GetCellAsInteger);
        ConnectSupport<DelegateType.DLL_CSV_GetCellAsReal>(dll, out GetCellAsReal);
        ConnectSupport<DelegateType.DLL_CSV_GetDataSizeBinary>(dll, out GetDataSizeBinary);
        ConnectSupport<DelegateType.DLL_CSV_GetDataSizeString>(dll, out GetDataSizeString);
        ConnectSupport<DelegateType.DLL_CSV_IsCellToExistData>(dll, out IsCellToExistData);
        ConnectSupport<DelegateType.DLL_CSV_IsValid>(dll, out IsValid);
        ConnectSupport<DelegateType.DLL_CSV_GetMaxCellX>(dll, out GetMaxCellX);
        ConnectSupport<DelegateType.DLL_CSV_GetMaxCellY>(dll, out GetMaxCellY);
    }
}
