// Replacement for the game's native module: device data and the graphics device notice. No renderer
// runs here, so the notice is only recorded.
#include "common.h"

namespace
{
struct DeviceData
{
	void* device;
};

void* g_device = nullptr;
int g_device_type = 0;
int g_event_type = 0;
}

EXPORT void* CreateDeviceData()
{
	return new DeviceData{g_device};
}

EXPORT void DeleteDeviceData(void* device_data)
{
	delete static_cast<DeviceData*>(device_data);
}

EXPORT void UnitySetGraphicsDevice(void* device, int device_type, int event_type)
{
	g_device = device;
	g_device_type = device_type;
	g_event_type = event_type;
}
