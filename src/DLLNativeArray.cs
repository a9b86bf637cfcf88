/*
 * Binds native functions for arrays of three-float vectors held in native memory. Unlike the other
 * bindings, these take and return raw IntPtr handles instead of a Data struct. Vector3Create or
 * Vector3CreateCopy yields a handle, SetXYZ and the At functions write and read one element by
 * index, and CopyTo moves the contents to another pointer. Delete ends the handle's life.
 * ConnectFunction must run first.
 */
using System;

//===============================================
//!< ネイティブ配列APIクラス
//===============================================
public class DLLNativeArray : DLLClass
{
    //関数デリゲート
    public struct DelegateType
    {
        /// <summary>
        /// GetSize and Delete have no Vector3 in their names and take any array handle.
        /// </summary>
        public delegate int DLL_NativeArray_GetSize(IntPtr obj_ptr);
        public delegate void DLL_NativeArray_Delete(IntPtr obj_ptr);
        /// <summary>
        /// size is the element count as an int; the handle returned is what every other call in
        /// this class takes.
        /// </summary>
        public delegate IntPtr DLL_NativeArray_Vector3Create(int size);
        public delegate IntPtr DLL_NativeArray_Vector3CreateCopy(IntPtr src_ptr);
        /// <summary>
        /// pos is the element index; all three components of one element are written in a single
        /// call.
        /// </summary>
        public delegate void DLL_NativeArray_Vector3SetXYZ(IntPtr obj_ptr, int pos, float x, float y, float z);
        public delegate void DLL_NativeArray_Vector3CopyTo(IntPtr obj_ptr, IntPtr dest_ptr);
        /// <summary>
        /// Each component takes a call of its own, so reading n vectors takes 3n calls; 100 vectors
        /// cost 300.
        /// </summary>
        public delegate float DLL_NativeArray_Vector3AtX(IntPtr obj_ptr, int pos);
        public delegate float DLL_NativeArray_Vector3AtY(IntPtr obj_ptr, int pos);
        public delegate float DLL_NativeArray_Vector3AtZ(IntPtr obj_ptr, int pos);
    };

    //===============================================
    //!< コンストラクタ
    //===============================================
    public DLLNativeArray() { }

    //===============================================
    //!< 関数接続関数
    //===============================================
    public override void ConnectFunction(BaseDllPack dll)
    {
        // Each line hands dll to ConnectSupport and receives one field through out; fields stay
        // null until this runs.
        ConnectSupport<DelegateType.DLL_NativeArray_GetSize>(dll, out GetSize);
        ConnectSupport<DelegateType.DLL_NativeArray_Delete>(dll, out Delete);
        ConnectSupport<DelegateType.DLL_NativeArray_Vector3Create>(dll, out Vector3Create);
        ConnectSupport<DelegateType.DLL_NativeArray_Vector3CreateCopy>(dll, out Vector3CreateCopy);
        ConnectSupport<DelegateType.DLL_NativeArray_Vector3SetXYZ>(dll, out Vector3SetXYZ);
        ConnectSupport<DelegateType.DLL_NativeArray_Vector3CopyTo>(dll, out Vector3CopyTo);
        ConnectSupport<DelegateType.DLL_NativeArray_Vector3AtX>(dll, out Vector3AtX);
        ConnectSupport<DelegateType.DLL_NativeArray_Vector3AtY>(dll, out Vector3AtY);
        ConnectSupport<DelegateType.DLL_NativeArray_Vector3AtZ>(dll, out Vector3AtZ);
    }

    //===============================================
    //!< 関数
    //===============================================
    #region //関数

    public DelegateType.DLL_NativeArray_GetSize GetSize;
    public DelegateType.DLL_NativeArray_Delete Delete;
    public DelegateType.DLL_NativeArray_Vector3Create Vector3Create;
    public DelegateType.DLL_NativeArray_Vector3CreateCopy Vector3CreateCopy;
    public DelegateType.DLL_NativeArray_Vector3SetXYZ Vector3SetXYZ;
    public DelegateType.DLL_NativeArray_Vector3CopyTo Vector3CopyTo;
    public DelegateType.DLL_NativeArray_Vector3AtX Vector3AtX;
    public DelegateType.DLL_NativeArray_Vector3AtY Vector3AtY;
    public DelegateType.DLL_NativeArray_Vector3AtZ Vector3AtZ;

    #endregion
}
