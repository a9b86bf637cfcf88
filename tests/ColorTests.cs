/*
 * Checks the colour conversion calls against a small 4x2 grey gradient. Pixels are laid out as
 * index = row * 4 + x, bottom row first, with four RGBA bytes each. Each test pins exact byte
 * results: for hue 0 at full saturation, for a shadow colour, for a sub-rectangle, for the colour
 * table and for the two pixel readers.
 */
using UnityEngine;
using Xunit;

public class ColorTests
{
	/// <summary> A 4x2 grey gradient, levels 0, 32, 64, 96 along x, alpha 200. </summary>
	static Texture2D Gradient()
	{
		Texture2D texture = new Texture2D( 4, 2 );
		Color32[] pixels = new Color32[8];
		for( int i = 0; i < pixels.Length; ++i )
		{
			// i % 4 * 32 sets the level by column, so indices 0..7 hold 0, 32, 64, 96, 0, 32, 64,
			// 96.
			byte grey = (byte)(i % 4 * 32);
			pixels[i] = new Color32( grey, grey, grey, 200 );
		}
		texture.SetPixels32( pixels );
		return texture;
	}

	/// <summary> Full saturation, brightness and contrast left as they are. </summary>
	static ColorEdit.Status Plain( int hue )
	{
		ColorEdit.Status status = new ColorEdit.Status();
		status.base_color.hue = hue;
		status.base_color.sat = 255;
		status.base_color.contrast = 100;
		return status;
	}

	static byte[] Rgba( Color32 pixel )
	{
		return new[] { pixel.r, pixel.g, pixel.b, pixel.a };
	}

	[Fact]
	public void GreyGradientTurnsRed()
	{
		Native.Init();
		Texture2D dest = new Texture2D( 4, 2 );
		ColorEdit.ConvertColor( Plain( 0 ), Gradient(), ref dest );
		Color32[] pixels = dest.GetPixels32();
		// On these pixels the expected red is twice the grey level: 32 gives 64, 64 gives 128, and
		// 96 (pixel 7) gives 192. Alpha passes through unchanged.
		Assert.Equal( new byte[] { 0, 0, 0, 200 }, Rgba( pixels[0] ) );
		Assert.Equal( new byte[] { 64, 0, 0, 200 }, Rgba( pixels[1] ) );
		Assert.Equal( new byte[] { 128, 0, 0, 200 }, Rgba( pixels[2] ) );
		Assert.Equal( new byte[] { 192, 0, 0, 200 }, Rgba( pixels[7] ) );
	}

	[Fact]
	public void ShadowBelowTheThresholdOnly()
	{
		Native.Init();
		ColorEdit.Status status = Plain( 0 );
		status.shadow_threshold = 64;
		status.shadow_color.hue = 85;
		status.shadow_color.sat = 255;
		status.shadow_color.contrast = 100;
		Texture2D dest = new Texture2D( 4, 2 );
		ColorEdit.ConvertColor( status, Gradient(), ref dest );
		Color32[] pixels = dest.GetPixels32();
		// Pixel 1 (grey 32) lies below the threshold of 64 and takes the shadow hue. Pixel 2 (grey
		// exactly 64) keeps the base red, so the comparison is strict.
		Assert.Equal( new byte[] { 1, 64, 0, 200 }, Rgba( pixels[1] ) );
		Assert.Equal( new byte[] { 128, 0, 0, 200 }, Rgba( pixels[2] ) );
	}

	[Fact]
	public void RectLeavesTheOutsideUntouched()
	{
		Native.Init();
		Texture2D dest = Gradient();
		ColorEdit.Rect rect = new ColorEdit.Rect { left = 1, top = 1, right = 3, bottom = 2 };
		ColorEdit.ConvertColorRect( Plain( 0 ), ColorEdit.GetPixelArrayFromAllFormat( dest ), rect, ref dest );
		Color32[] pixels = dest.GetPixels32();
		// Only pixels 5 and 6 change (row 1, columns 1 and 2), so right and bottom are exclusive
		// and top counts rows in GetPixels32 order. Pixel 4 is outside the rectangle at column 0.
		Assert.Equal( new byte[] { 32, 32, 32, 200 }, Rgba( pixels[1] ) );
		Assert.Equal( new byte[] { 0, 0, 0, 200 }, Rgba( pixels[4] ) );
		Assert.Equal( new byte[] { 64, 0, 0, 200 }, Rgba( pixels[5] ) );
		Assert.Equal( new byte[] { 128, 0, 0, 200 }, Rgba( pixels[6] ) );
		Assert.Equal( new byte[] { 96, 96, 96, 200 }, Rgba( pixels[7] ) );
	}

	[Fact]
	public void ColourTableColumnsFollowGreyLevels()
	{
		Native.Init();
		Texture2D table = new Texture2D( 4, 2 );
		ColorEdit.Status status = Plain( 0 );
		ColorEdit.WriteColorTableTexture( status, ref table );
		Color32[] pixels = table.GetPixels32();
		Assert.Equal( new byte[] { 128, 0, 0, 255 }, Rgba( pixels[1] ) );
		Assert.Equal( new byte[] { 255, 1, 1, 255 }, Rgba( pixels[6] ) );

		// The shadow colour's hue and saturation keep the values new Status gave them; with a
		// threshold of 100 the expected pixel 5 is plain grey.
		status.shadow_threshold = 100;
		status.shadow_color.contrast = 100;
		ColorEdit.WriteColorTableTexture( status, ref table );
		Assert.Equal( new byte[] { 64, 64, 64, 255 }, Rgba( table.GetPixels32()[5] ) );
	}

	[Fact]
	public void PixelReadersAgree()
	{
		Native.Init();
		Texture2D texture = Gradient();
		byte[] native_bytes = ColorEdit.GetPixelArrayNativeFromRGBA8( texture );
		Assert.Equal( ColorEdit.GetPixelArrayFromAllFormat( texture ), native_bytes );
		// Bytes 4..8 are pixel 1, the second column of the bottom row.
		Assert.Equal( new byte[] { 32, 32, 32, 200 }, native_bytes[4..8] );
	}
}
