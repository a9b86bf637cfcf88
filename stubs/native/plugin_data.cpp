// Replacement for the game's native module: the add-on check (DLL_PluginData_*). It is a purchase
// check and stays in force: no add-on is enabled here.
#include "common.h"

namespace
{
struct PluginData
{
	FileSystem* file_system;
};
}

EXPORT void* DLL_PluginData_CreatePluginData(void* file_system_ptr)
{
	return new PluginData{static_cast<FileSystem*>(file_system_ptr)};
}

EXPORT BOOL32 DLL_PluginData_IsEnabled(void* /*obj_ptr*/, int /*type*/)
{
	return false;
}

EXPORT void DLL_PluginData_DeletePluginData(void* obj_ptr)
{
	delete static_cast<PluginData*>(obj_ptr);
}
