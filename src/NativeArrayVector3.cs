/*
 * Holds Vector3 values in native memory owned by the DLL, reading and writing each element through
 * per-component DLL calls. The constructors allocate the block by size, by natively copying
 * another instance, or by size followed by an element-by-element copy from a managed array. The
 * base class frees the block.
 */
using System;
using UnityEngine;

/// <summary>
/// ネイティブコード（メモリ）上に UnityEngine.Vector3 型の配列を生成するためのクラス.
/// 外部に型情報がばれないように IntPtr 型で情報を持っている
/// </summary>
public class NativeArrayVector3 : ANativeArray
{
    #region static

    public NativeArrayVector3( int size )
    {
        class_ptr_ = dll_native_array_.Vector3Create( size );
    }

    public NativeArrayVector3( NativeArrayVector3 src )
    {
        // src must still be undisposed, because disposal sets its pointer to zero.
        class_ptr_ = dll_native_array_.Vector3CreateCopy( src.class_ptr_ );
    }

    public NativeArrayVector3( ref Vector3[] vec_array )
    {
        class_ptr_ = dll_native_array_.Vector3Create( vec_array.Length );
        CopyFrom( ref vec_array );
    }

    public void Set( int pos, float x, float y, float z )
    {
        dll_native_array_.Vector3SetXYZ( class_ptr_, pos, x, y, z );
    }

    public void CopyTo( NativeArrayVector3 dest )
    {
        dll_native_array_.Vector3CopyTo( class_ptr_, dest.class_ptr_ );
    }

    public void CopyFrom( ref Vector3[] vec_array )
    {
        // Only existing elements are overwritten, so the managed array must match Length exactly;
        // a mismatch throws through NDebug.Assert.
        NDebug.Assert( Length == vec_array.Length, "size error" );

        for( int i = 0; i < vec_array.Length; i++ )
        {
            this[ i ] = vec_array[ i ];
        }
    }

    public Vector3[] ToArray()
    {
        Vector3[] vec_array = new Vector3[ Length ];

        // Length is a DLL call, so it is queried again on each loop check.
        for( int i = 0; i < Length; i++ )
        {
            vec_array[ i ] = this[ i ];
        }

        return vec_array;
    }

    #endregion static
    #region accessor

    public Vector3 this[ long i ]
    {
        get
        {
            // Each component is a separate DLL call, so ToArray on 100 elements makes 300
            // component calls.
            return new Vector3(
                dll_native_array_.Vector3AtX( class_ptr_, ( int )i ),
                dll_native_array_.Vector3AtY( class_ptr_, ( int )i ),
                dll_native_array_.Vector3AtZ( class_ptr_, ( int )i ) );
        }

        set
        {
            dll_native_array_.Vector3SetXYZ( class_ptr_, ( int )i, value.x, value.y, value.z );
        }
    }
    #endregion accessor
}
