// Replacement for the game's native module: helpers shared by its parts.
#include "common.h"

#include <cstdlib>

bool ParseNumber(const std::string& text, int64_t& integer, double& real, bool& is_real)
{
	const char* begin = text.c_str();
	while (' ' == *begin || '\t' == *begin) ++begin;
	if ('\0' == *begin) return false;

	char* end = nullptr;
	real = strtod(begin, &end);
	if (end == begin) return false;
	while (' ' == *end || '\t' == *end) ++end;
	if ('\0' != *end) return false;

	char* int_end = nullptr;
	long long as_int = strtoll(begin, &int_end, 10);
	while (' ' == *int_end || '\t' == *int_end) ++int_end;
	is_real = '\0' != *int_end;
	integer = is_real ? static_cast<int64_t>(real) : as_int;
	return true;
}

void CopyString(const std::string& text, char* dest, int dest_size)
{
	if (nullptr == dest || 0 >= dest_size) return;
	size_t size = text.size() < static_cast<size_t>(dest_size - 1) ? text.size() : static_cast<size_t>(dest_size - 1);
	memcpy(dest, text.data(), size);
	dest[size] = '\0';
}

uint64_t NameKey(const std::string& name)
{
	uint64_t key = 14695981039346656037ull;
	for (unsigned char c : name)
	{
		key ^= c;
		key *= 1099511628211ull;
	}
	return key;
}
