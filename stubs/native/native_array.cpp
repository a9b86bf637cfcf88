// Replacement for the game's native module: Vector3 arrays in native memory (DLL_NativeArray_*).
#include "common.h"

namespace
{
struct Vector3
{
	float x, y, z;
};

struct NativeArray
{
	std::vector<Vector3> items;
};

NativeArray* Array(void* ptr)
{
	return static_cast<NativeArray*>(ptr);
}

Vector3* At(void* ptr, int pos)
{
	NativeArray* array = Array(ptr);
	if (0 > pos || static_cast<int>(array->items.size()) <= pos) return nullptr;
	return &array->items[pos];
}
}

EXPORT int DLL_NativeArray_GetSize(void* obj_ptr)
{
	return static_cast<int>(Array(obj_ptr)->items.size());
}

EXPORT void DLL_NativeArray_Delete(void* obj_ptr)
{
	delete Array(obj_ptr);
}

EXPORT void* DLL_NativeArray_Vector3Create(int size)
{
	NativeArray* array = new NativeArray();
	array->items.resize(0 < size ? size : 0, Vector3{0.f, 0.f, 0.f});
	return array;
}

EXPORT void* DLL_NativeArray_Vector3CreateCopy(void* src_ptr)
{
	return new NativeArray(*Array(src_ptr));
}

EXPORT void DLL_NativeArray_Vector3SetXYZ(void* obj_ptr, int pos, float x, float y, float z)
{
	if (Vector3* item = At(obj_ptr, pos)) *item = Vector3{x, y, z};
}

EXPORT void DLL_NativeArray_Vector3CopyTo(void* obj_ptr, void* dest_ptr)
{
	std::vector<Vector3>& src = Array(obj_ptr)->items;
	std::vector<Vector3>& dest = Array(dest_ptr)->items;
	for (size_t i = 0; i < src.size() && i < dest.size(); ++i) dest[i] = src[i];
}

EXPORT float DLL_NativeArray_Vector3AtX(void* obj_ptr, int pos)
{
	Vector3* item = At(obj_ptr, pos);
	return item ? item->x : 0.f;
}

EXPORT float DLL_NativeArray_Vector3AtY(void* obj_ptr, int pos)
{
	Vector3* item = At(obj_ptr, pos);
	return item ? item->y : 0.f;
}

EXPORT float DLL_NativeArray_Vector3AtZ(void* obj_ptr, int pos)
{
	Vector3* item = At(obj_ptr, pos);
	return item ? item->z : 0.f;
}
