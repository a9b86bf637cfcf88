// Stand-in for UnityEngine.Texture2D. No renderer here: the "native texture" is a block of memory,
// int32 width, int32 height, then width * height RGBA bytes in GetPixels32 order (bottom row first).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class Texture2D
	{
		private IntPtr native_ptr_;

		public Texture2D( int width, int height )
		{
			native_ptr_ = Marshal.AllocHGlobal( 8 + width * height * 4 );
			Marshal.WriteInt32( native_ptr_, 0, width );
			Marshal.WriteInt32( native_ptr_, 4, height );
			Marshal.Copy( new byte[width * height * 4], 0, native_ptr_ + 8, width * height * 4 );
		}

		~Texture2D()
		{
			Marshal.FreeHGlobal( native_ptr_ );
		}

		public int width
		{
			get { return Marshal.ReadInt32( native_ptr_, 0 ); }
		}

		public int height
		{
			get { return Marshal.ReadInt32( native_ptr_, 4 ); }
		}

		public IntPtr GetNativeTexturePtr()
		{
			return native_ptr_;
		}

		public Color32[] GetPixels32()
		{
			byte[] bytes = new byte[width * height * 4];
			Marshal.Copy( native_ptr_ + 8, bytes, 0, bytes.Length );

			Color32[] pixels = new Color32[width * height];
			for( int i = 0; i < pixels.Length; ++i )
			{
				pixels[i] = new Color32( bytes[i * 4], bytes[i * 4 + 1], bytes[i * 4 + 2], bytes[i * 4 + 3] );
			}
			return pixels;
		}

		/// <summary>
		/// Unity rejects an array shorter than width * height; this stub fills the missing pixels
		/// with zero bytes instead.
		/// </summary>
		public void SetPixels32( Color32[] pixels )
		{
			byte[] bytes = new byte[width * height * 4];
			for( int i = 0; i < pixels.Length && i * 4 < bytes.Length; ++i )
			{
				bytes[i * 4] = pixels[i].r;
				bytes[i * 4 + 1] = pixels[i].g;
				bytes[i * 4 + 2] = pixels[i].b;
				bytes[i * 4 + 3] = pixels[i].a;
			}
			Marshal.Copy( bytes, 0, native_ptr_ + 8, bytes.Length );
		}
	}
}
