// Replacement for the game's native module: the Ogg Vorbis reader (DLL_SoundReaderOGG_*). Files come
// whole from a file system; the decoding is handed on to libvorbisfile, to 16-bit samples.
#include "common.h"

#include <vorbis/vorbisfile.h>

namespace
{
struct SoundReader
{
	FileSystem* file_system;
	bool is_open = false;
	OggVorbis_File vorbis;
	std::vector<uint8_t> bytes;
	size_t pos = 0;
};

SoundReader* Reader(Handle* data)
{
	return static_cast<SoundReader*>(data->ptr);
}

size_t MemoryRead(void* dest, size_t size, size_t count, void* source)
{
	SoundReader* reader = static_cast<SoundReader*>(source);
	size_t bytes = size * count;
	size_t left = reader->bytes.size() - reader->pos;
	if (bytes > left) bytes = left;
	memcpy(dest, reader->bytes.data() + reader->pos, bytes);
	reader->pos += bytes;
	return size ? bytes / size : 0;
}

int MemorySeek(void* source, ogg_int64_t offset, int whence)
{
	SoundReader* reader = static_cast<SoundReader*>(source);
	ogg_int64_t base = (SEEK_SET == whence) ? 0 : (SEEK_CUR == whence) ? static_cast<ogg_int64_t>(reader->pos) : static_cast<ogg_int64_t>(reader->bytes.size());
	ogg_int64_t pos = base + offset;
	if (0 > pos || static_cast<ogg_int64_t>(reader->bytes.size()) < pos) return -1;
	reader->pos = static_cast<size_t>(pos);
	return 0;
}

long MemoryTell(void* source)
{
	return static_cast<long>(static_cast<SoundReader*>(source)->pos);
}

void Close(SoundReader* reader)
{
	if (reader->is_open) ov_clear(&reader->vorbis);
	reader->is_open = false;
	reader->bytes.clear();
	reader->pos = 0;
}
}

EXPORT void DLL_SoundReaderOGG_CreateSoundReaderOGG(Handle* file_system, Handle* data)
{
	data->ptr = new SoundReader{static_cast<FileSystem*>(file_system->ptr)};
}

EXPORT void DLL_SoundReaderOGG_DeleteSoundReaderOGG(Handle* data)
{
	Close(Reader(data));
	delete Reader(data);
	data->ptr = nullptr;
}

EXPORT void DLL_SoundReaderOGG_OpenFile(Handle* data, const char* file_name)
{
	SoundReader* reader = Reader(data);
	Close(reader);
	if (!FileSystemRead(reader->file_system, file_name, reader->bytes)) return;
	ov_callbacks callbacks = {MemoryRead, MemorySeek, nullptr, MemoryTell};
	reader->is_open = 0 == ov_open_callbacks(reader, &reader->vorbis, nullptr, 0, callbacks);
	if (!reader->is_open) Close(reader);
}

EXPORT void DLL_SoundReaderOGG_CloseFile(Handle* data)
{
	Close(Reader(data));
}

EXPORT BOOL32 DLL_SoundReaderOGG_IsOpenFile(Handle* data)
{
	return Reader(data)->is_open;
}

EXPORT int DLL_SoundReaderOGG_GetChannels(Handle* data)
{
	SoundReader* reader = Reader(data);
	return reader->is_open ? ov_info(&reader->vorbis, -1)->channels : 0;
}

EXPORT int DLL_SoundReaderOGG_GetSampleRate(Handle* data)
{
	SoundReader* reader = Reader(data);
	return reader->is_open ? static_cast<int>(ov_info(&reader->vorbis, -1)->rate) : 0;
}

EXPORT int DLL_SoundReaderOGG_GetSampleBit(Handle* /*data*/)
{
	return 16;
}

EXPORT uint32_t DLL_SoundReaderOGG_GetTotalSampleLengs(Handle* data)
{
	SoundReader* reader = Reader(data);
	return reader->is_open ? static_cast<uint32_t>(ov_pcm_total(&reader->vorbis, -1)) : 0;
}

// dest gets dest_length interleaved samples in -1..1, zeros past the end of the stream.
EXPORT void DLL_SoundReaderOGG_ReadUnity(Handle* data, float* dest, uint32_t dest_length)
{
	SoundReader* reader = Reader(data);
	uint32_t filled = 0;
	int16_t samples[4096];
	while (reader->is_open && filled < dest_length)
	{
		uint32_t want = dest_length - filled;
		if (want > 4096) want = 4096;
		int bitstream = 0;
		long read = ov_read(&reader->vorbis, reinterpret_cast<char*>(samples), static_cast<int>(want * 2), 0, 2, 1, &bitstream);
		if (0 >= read) break;
		for (long i = 0; i < read / 2; ++i) dest[filled++] = samples[i] / 32768.f;
	}
	for (; filled < dest_length; ++filled) dest[filled] = 0.f;
}

EXPORT void DLL_SoundReaderOGG_SeekSample(Handle* data, uint32_t position, int /*origin*/)
{
	SoundReader* reader = Reader(data);
	if (reader->is_open) ov_pcm_seek(&reader->vorbis, position);
}
