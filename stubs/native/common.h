// Replacement for the game's native module (libcm3d2_x64.so): declarations shared by its parts.
#pragma once

#include <cstdint>
#include <cstring>
#include <string>
#include <vector>

#define EXPORT extern "C" __attribute__((visibility("default")))

// C# bool crosses as a 4-byte int.
typedef int32_t BOOL32;

// A `ref XxxData` from C#: a struct holding one pointer.
struct Handle
{
	void* ptr;
};

// A file read whole into memory (DLL_File_*).
struct NativeFile
{
	std::vector<uint8_t> bytes;
	int64_t pos = 0;
};

class FileSystem;

// Reads a file of a file system whole; false when the name is not found.
bool FileSystemRead(FileSystem* fs, const std::string& name, std::vector<uint8_t>& out);

// The file system that a TJS script was created with (may be null).
FileSystem* TjsScriptFileSystem(void* tjs_script);

// A TJS variant: void, string, integer or real (TJSVariantRef.Type codes).
struct Variant
{
	enum Type { kVoid = 0, kString = 2, kInteger = 4, kReal = 5 };
	Type type = kVoid;
	std::string str;
	int64_t integer = 0;
	double real = 0.0;
};

void VariantSetString(Variant* v, const std::string& value);

// Reads text as a number: false when it is not one (spaces around it are allowed).
bool ParseNumber(const std::string& text, int64_t& integer, double& real, bool& is_real);

// Writes text into a caller's buffer: cut to fit, NUL-terminated.
void CopyString(const std::string& text, char* dest, int dest_size);

// A stable 64-bit key for a name (FNV-1a).
uint64_t NameKey(const std::string& name);
