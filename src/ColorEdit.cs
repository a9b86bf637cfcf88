/*
 * Adjusts texture colours through the DLL's colour palette exports. Status holds a base colour, a
 * shadow colour and a shadow threshold, and each value is clamped into range as it is set.
 * DllHslSet shifts those values into the signed ranges passed to the DLL. Each method that calls
 * the DLL directly creates device data first and deletes it afterwards. The conversion methods
 * take source pixels, either as bytes or read natively from a texture, and write the result into
 * the destination texture, choosing the shadow variant whenever the threshold is above zero.
 */
using System;

using UnityEngine;

public class ColorEdit
{
    public class Status
    {
        /// ドラゴン シェードスレッシュ
        private int shadow_threshold_;
        /// 通常色
        private Common base_color_ = new Common();
        /// ドラゴン シャドー色
        private Common shadow_color_ = new Common();

        public Status()
        {
            // A threshold of zero means no shadow, so a new Status converts with the base colour
            // only.
            shadow_threshold = 0;
        }

        public int shadow_threshold
        {
            get
            {
                return shadow_threshold_;
            }
            set
            {
                // Clamped to 0..255, so 300 becomes 255 and -5 becomes 0. Any value above zero
                // turns the shadow pass on.
                shadow_threshold_ = Math.Min(Math.Max(0, value), 255);
            }
        }

        public Common base_color
        {
            get { return base_color_; }
        }

        public Common shadow_color
        {
            get { return shadow_color_; }
        }

        /// <summary>
        /// Every conversion method uses this test, threshold above zero, to pick the shadow native
        /// calls, and WriteColorTableTexture repeats the same condition inline.
        /// </summary>
        public bool IsShadow()
        {
            return 0 < shadow_threshold;
        }

        /// 色ステータス
        public class Common
        {
            /// Hue
            private int hue_;
            /// sat
            private int sat_;
            /// 明るさ
            private int brightness_;
            /// 黒さを含む明るさの調整レベル
            private int contrast_;

            /// <summary>
            /// Starts from SetDefault: hue 0, sat 0, brightness 255, contrast 0. DllHslSet maps
            /// that brightness and contrast to offsets of zero.
            /// </summary>
            public Common()
            {
                this.SetDefault();
            }

            /// Hue
            public int hue
            {
                get { return hue_; }
                set { hue_ = Math.Min(Math.Max(0, value), 255); }
            }

            /// sat
            public int sat
            {
                get { return sat_; }
                set { sat_ = Math.Min(Math.Max(0, value), 255); }
            }

            /// 明るさ
            public int brightness
            {
                get { return brightness_; }
                // Brightness spans 0..510 with 255 as the midpoint, so after DllHslSet subtracts
                // 255 it can move 255 steps either way.
                set { brightness_ = Math.Min(Math.Max(0, value), 510); }
            }

            /// 黒さを含む明るさの調整レベル
            public int contrast
            {
                get { return contrast_; }
                // Contrast spans 0..200 with 100 as the midpoint, giving -100..100 after DllHslSet
                // subtracts 100.
                set { contrast_ = Math.Min(Math.Max(0, value), 200); }
            }

            /// 初期状態に戻す
            public void SetDefault()
            {
                hue = 0;
                sat = 0;
                brightness = 255;
                contrast = 0;
            }
        }
    }

    /// DLLパラメータ整形
    static void DllHslSet(Status src, ref DLLColorPalette.DllHslParam normal, ref DLLColorPalette.DllHslParam shadow)
    {
        // Turns stored values into signed offsets. For example, brightness 300 and contrast 50 are
        // sent as 45 and -50. Hue and sat pass through unchanged.
        normal.brightness = src.base_color.brightness - 255;
        normal.contrast = src.base_color.contrast - 100;
        normal.hue = src.base_color.hue;
        normal.sat = src.base_color.sat;

        // Without a shadow, the shadow parameter keeps whatever the caller put in it; the callers
        // here pass a freshly constructed value.
        if (src.IsShadow())
        {
            shadow.brightness = src.shadow_color.brightness - 255;
            shadow.contrast = src.shadow_color.contrast - 100;
            shadow.hue = src.shadow_color.hue;
            shadow.sat = src.shadow_color.sat;
        }
    }

    /// Texture2Dからピクセルデータを取り出す
    /// フォーマットはRGBA8
    public static unsafe byte[] GetPixelArrayNativeFromRGBA8(Texture2D tex)
    {
        // Reads the texture on the native side from its native texture pointer rather than through
        // GetPixels32.
        Cm3D2Dll dll = DLLManager.cm3d2dll;
        if(null == dll || null == tex)
        {
            throw new ArgumentNullException();
        }

        // Four bytes per pixel, so a 256x256 texture gives 262144 bytes.
        int array_length = tex.width * tex.height * 4;

        IntPtr dll_data = StaticDll.CreateDeviceData();
        byte[] dest = new byte[array_length];

        // fixed pins the managed array so the native call can write into it through a raw pointer;
        // the pin ends with the block.
        fixed (byte* dst_ptr = dest)
        {
            dll.call.color_palette.CreateByteDataFromTexture(dll_data, tex.GetNativeTexturePtr(), new IntPtr(dst_ptr));
        }

        StaticDll.DeleteDeviceData(dll_data);
        dll = null;

        return dest;
    }

    /// Texture2Dからピクセルデータを取り出す
    /// フォーマットはRGBA8
    public static byte[] GetPixelArrayFromAllFormat(Texture2D tex)
    {
        // Managed path: no DLL is needed, and each pixel's r, g, b and a are copied into four
        // consecutive bytes.
        if (null == tex)
        {
            throw new ArgumentNullException();
        }

        int array_length = tex.width * tex.height;
        byte[] dest = new byte[array_length * 4];
        UnityEngine.Color32[] src = tex.GetPixels32();

        int dst_cursor = 0;
        int src_cursor = 0;

        // The loops only count width*height pixels. Both cursors advance linearly, so the output
        // keeps the order in which GetPixels32 returns pixels.
        for (int height = 0; height < tex.height; ++height)
        {
            for (int width = 0; width < tex.width; ++width)
            {
                dest[dst_cursor] = src[src_cursor].r;
                dest[dst_cursor + 1] = src[src_cursor].g;
                dest[dst_cursor + 2] = src[src_cursor].b;
                dest[dst_cursor + 3] = src[src_cursor].a;
                dst_cursor += 4;
                ++src_cursor;
            }
        }

        return dest;
    }

    /// カラーテーブル テクスチャの書き込み
    public static void WriteColorTableTexture(Status status, ref Texture2D dest_tex)
    {
        // Writes the colour table for the current settings into dest_tex through its native
        // texture pointer; the ref parameter itself is never reassigned.
        Cm3D2Dll dll = DLLManager.cm3d2dll;
        if (null == dll || null == status || null == dest_tex)
        {
            throw new ArgumentNullException();
        }

        DLLColorPalette.DllHslParam normal_prm = new DLLColorPalette.DllHslParam();
        DLLColorPalette.DllHslParam shadow_prm = new DLLColorPalette.DllHslParam();
        DllHslSet(status, ref normal_prm, ref shadow_prm);

        IntPtr dll_data = StaticDll.CreateDeviceData();

        // A positive threshold selects the table built from both the base and shadow parameters.
        if (0 < status.shadow_threshold)
        {
            dll.call.color_palette.WriteColorShadowTableToTexture(dll_data, ref normal_prm, ref shadow_prm, status.shadow_threshold, dest_tex.GetNativeTexturePtr());
        }
        else
        {
            dll.call.color_palette.WriteColorTableToTexture(dll_data, ref normal_prm, dest_tex.GetNativeTexturePtr());
        }

        StaticDll.DeleteDeviceData(dll_data);
    }

    /// テクスチャの色変換
    public static void ConvertColor(Status status, Texture2D src, ref Texture2D dest)
    {
        // src goes through GetPixelArrayNativeFromRGBA8, which throws ArgumentNullException when
        // src or the DLL is null.
        byte[] pixel_data = GetPixelArrayNativeFromRGBA8(src);
        ConvertColor(status, pixel_data, ref dest);
    }

    /// テクスチャの色変換 ByteData版
    public static unsafe void ConvertColor(Status status, byte[] pixel_data, ref Texture2D dest)
    {
        // pixel_data is pinned for the native call, and the result is written into dest through
        // its native texture pointer.
        Cm3D2Dll dll = DLLManager.cm3d2dll;
        if (null == dll || null == status)
        {
            throw new ArgumentNullException();
        }

        DLLColorPalette.DllHslParam normal_prm = new DLLColorPalette.DllHslParam();
        DLLColorPalette.DllHslParam shadow_prm = new DLLColorPalette.DllHslParam();
        DllHslSet(status, ref normal_prm, ref shadow_prm);

        IntPtr dll_data = StaticDll.CreateDeviceData();

        fixed (byte* src_ptr = pixel_data)
        {
            // The plain path passes only the base parameters; the shadow path adds the shadow
            // parameters and the threshold.
            if (false == status.IsShadow())
            {
                dll.call.color_palette.ConvertColor(
                dll_data,
                ref normal_prm,
                new IntPtr(src_ptr),
                dest.GetNativeTexturePtr());
            }
            else
            {
                dll.call.color_palette.ConvertColorShadow(
                dll_data,
                ref normal_prm,
                ref shadow_prm,
                status.shadow_threshold,
                new IntPtr(src_ptr),
                dest.GetNativeTexturePtr());
            }
        }

        StaticDll.DeleteDeviceData(dll_data);
        dll = null;
    }

    /// <summary>
    /// Managed rectangle that callers fill in without referencing the DLL's own Rect type.
    /// </summary>
    public struct Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// テクスチャの色変換　Rect指定
    public static void ConvertColorRect(Status status, Texture2D src, Rect rect, ref Texture2D dest)
    {
        byte[] pixel_data = GetPixelArrayNativeFromRGBA8(src);
        ConvertColorRect(status, pixel_data, rect, ref dest);
    }

    /// テクスチャの色変換 Rect指定 ByteData版
    public static unsafe void ConvertColorRect(Status status, byte[] pixel_data, Rect rect, ref Texture2D dest)
    {
        Cm3D2Dll dll = DLLManager.cm3d2dll;
        if (null == dll || null == status)
        {
            throw new ArgumentNullException();
        }

        // Copied field by field, so this struct need not share the DLL struct's layout.
        DLLColorPalette.Rect dll_rect = new DLLColorPalette.Rect();
        dll_rect.left = rect.left;
        dll_rect.top = rect.top;
        dll_rect.right = rect.right;
        dll_rect.bottom = rect.bottom;

        DLLColorPalette.DllHslParam normal_prm = new DLLColorPalette.DllHslParam();
        DLLColorPalette.DllHslParam shadow_prm = new DLLColorPalette.DllHslParam();
        DllHslSet(status, ref normal_prm, ref shadow_prm);

        IntPtr dll_data = StaticDll.CreateDeviceData();

        // Same split as ConvertColor, with the rectangle passed by ref into each call.
        fixed (byte* src_ptr = pixel_data)
        {
            if (false == status.IsShadow())
            {
                dll.call.color_palette.ConvertColorRect(
                dll_data,
                ref normal_prm,
                new IntPtr(src_ptr),
                ref dll_rect,
                dest.GetNativeTexturePtr());
            }
            else
            {
                dll.call.color_palette.ConvertColorShadowRect(
                dll_data,
                ref normal_prm,
                ref shadow_prm,
                status.shadow_threshold,
                new IntPtr(src_ptr),
                ref dll_rect,
                dest.GetNativeTexturePtr());
            }
        }

        StaticDll.DeleteDeviceData(dll_data);
        dll = null;
    }
}
