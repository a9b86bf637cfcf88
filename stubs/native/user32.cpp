// Stand-in for Windows' user32 message box: no window here, so caption and text go to standard error.
#include <cstdio>

#define EXPORT extern "C" __attribute__((visibility("default")))

EXPORT int MessageBoxA(void* /*window*/, const char* text, const char* caption, unsigned int /*type*/)
{
	fprintf(stderr, "[%s] %s\n", caption ? caption : "", text ? text : "");
	return 1; // IDOK
}

EXPORT void* GetActiveWindow()
{
	return nullptr;
}
