// Replacement for the game's native module: the colour palette (DLL_Color_*). A "texture" here is the
// engine stand-in's memory block: int32 width, int32 height, then width * height RGBA bytes.
#include "common.h"

#include <algorithm>
#include <cmath>

namespace
{
struct DllHslParam
{
	int brightness;
	int contrast;
	int hue;
	int sat;
};

struct Rect
{
	int left;
	int top;
	int right;
	int bottom;
};

struct Texture
{
	int width;
	int height;
	uint8_t* pixels;
};

Texture Open(void* texture_ptr)
{
	int32_t* header = static_cast<int32_t*>(texture_ptr);
	return Texture{header[0], header[1], static_cast<uint8_t*>(texture_ptr) + 8};
}

int Grey(const uint8_t* rgb)
{
	return static_cast<int>(std::lround(0.299 * rgb[0] + 0.587 * rgb[1] + 0.114 * rgb[2]));
}

double HueToRgb(double p, double q, double t)
{
	if (t < 0.0) t += 1.0;
	if (t > 1.0) t -= 1.0;
	if (t < 1.0 / 6.0) return p + (q - p) * 6.0 * t;
	if (t < 0.5) return q;
	if (t < 2.0 / 3.0) return p + (q - p) * (2.0 / 3.0 - t) * 6.0;
	return p;
}

// The colour of grey level grey: lightness from brightness and contrast, hue and sat as given.
void Colour(const DllHslParam& param, int grey, uint8_t* dest)
{
	double lightness = (grey - 128) * (100.0 + param.contrast) / 100.0 + 128.0 + param.brightness;
	double l = std::min(std::max(lightness, 0.0), 255.0) / 255.0;
	double s = param.sat / 255.0;
	double h = param.hue / 256.0;
	double rgb[3] = {l, l, l};
	if (0.0 < s)
	{
		double q = (l < 0.5) ? l * (1.0 + s) : l + s - l * s;
		double p = 2.0 * l - q;
		rgb[0] = HueToRgb(p, q, h + 1.0 / 3.0);
		rgb[1] = HueToRgb(p, q, h);
		rgb[2] = HueToRgb(p, q, h - 1.0 / 3.0);
	}
	for (int i = 0; i < 3; ++i) dest[i] = static_cast<uint8_t>(std::lround(rgb[i] * 255.0));
}

// Every pixel of dest inside rect from the same pixel of src; shadow below the threshold.
void Convert(const DllHslParam& param, const DllHslParam* shadow, int threshold, const uint8_t* src, const Rect* rect, void* dest_texture_ptr)
{
	Texture dest = Open(dest_texture_ptr);
	Rect area = rect ? *rect : Rect{0, 0, dest.width, dest.height};
	for (int y = std::max(area.top, 0); y < std::min(area.bottom, dest.height); ++y)
	{
		for (int x = std::max(area.left, 0); x < std::min(area.right, dest.width); ++x)
		{
			size_t offset = (static_cast<size_t>(y) * dest.width + x) * 4;
			int grey = Grey(src + offset);
			Colour((shadow && grey < threshold) ? *shadow : param, grey, dest.pixels + offset);
			dest.pixels[offset + 3] = src[offset + 3];
		}
	}
}

// Each column x gets the colour of grey level x * 256 / width.
void Table(const DllHslParam& param, const DllHslParam* shadow, int threshold, void* dest_texture_ptr)
{
	Texture dest = Open(dest_texture_ptr);
	for (int x = 0; x < dest.width; ++x)
	{
		int grey = x * 256 / dest.width;
		uint8_t colour[4] = {0, 0, 0, 255};
		Colour((shadow && grey < threshold) ? *shadow : param, grey, colour);
		for (int y = 0; y < dest.height; ++y) memcpy(dest.pixels + (static_cast<size_t>(y) * dest.width + x) * 4, colour, 4);
	}
}
}

EXPORT void DLL_Color_WriteColorTableToTexture(void* /*device*/, DllHslParam* hsl_param, void* dest_texture_ptr)
{
	Table(*hsl_param, nullptr, 0, dest_texture_ptr);
}

EXPORT void DLL_Color_WriteColorShadowTableToTexture(void* /*device*/, DllHslParam* hsl_param, DllHslParam* hsl_shadow_param, int shadow_threshold, void* dest_texture_ptr)
{
	Table(*hsl_param, hsl_shadow_param, shadow_threshold, dest_texture_ptr);
}

EXPORT void DLL_Color_ConvertColor(void* /*device_data*/, DllHslParam* hsl_param, const uint8_t* pixel_data, void* dest_texture_ptr)
{
	Convert(*hsl_param, nullptr, 0, pixel_data, nullptr, dest_texture_ptr);
}

EXPORT void DLL_Color_ConvertColorRect(void* /*device_data*/, DllHslParam* hsl_param, const uint8_t* pixel_data, Rect* rect, void* dest_texture_ptr)
{
	Convert(*hsl_param, nullptr, 0, pixel_data, rect, dest_texture_ptr);
}

EXPORT void DLL_Color_ConvertColorShadow(void* /*device_data*/, DllHslParam* hsl_param, DllHslParam* hsl_shadow_param, int shadow_threshold, const uint8_t* pixel_data, void* dest_texture_ptr)
{
	Convert(*hsl_param, hsl_shadow_param, shadow_threshold, pixel_data, nullptr, dest_texture_ptr);
}

EXPORT void DLL_Color_ConvertColorShadowRect(void* /*device_data*/, DllHslParam* hsl_param, DllHslParam* hsl_shadow_param, int shadow_threshold, const uint8_t* pixel_data, Rect* rect, void* dest_texture_ptr)
{
	Convert(*hsl_param, hsl_shadow_param, shadow_threshold, pixel_data, rect, dest_texture_ptr);
}

EXPORT int DLL_Color_CreateByteDataFromTexture(void* /*device*/, void* texture_ptr, uint8_t* dest)
{
	if (nullptr == texture_ptr || nullptr == dest) return 0; // Failed
	Texture texture = Open(texture_ptr);
	memcpy(dest, texture.pixels, static_cast<size_t>(texture.width) * texture.height * 4);
	return 1; // OK
}
