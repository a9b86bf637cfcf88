// Replacement for the game's native module: the CSV parser (DLL_CSV_*). Cells are kept as the
// file's own bytes.
#include "common.h"

#include <strings.h>

namespace
{
struct CsvParser
{
	bool is_valid = false;
	std::vector<std::vector<std::string>> rows;

	const std::string* Cell(int x, int y) const
	{
		if (0 > y || static_cast<int>(rows.size()) <= y) return nullptr;
		if (0 > x || static_cast<int>(rows[y].size()) <= x) return nullptr;
		return &rows[y][x];
	}

	// Commas split cells; CR, LF or CRLF split rows; a quoted cell may hold both, and "" for a quote.
	void Parse(const std::vector<uint8_t>& bytes)
	{
		rows.clear();
		std::vector<std::string> row;
		std::string cell;
		bool in_quotes = false;
		bool row_started = false;
		for (size_t i = 0; i < bytes.size(); ++i)
		{
			char c = static_cast<char>(bytes[i]);
			if (in_quotes)
			{
				if ('"' != c) cell += c;
				else if (i + 1 < bytes.size() && '"' == bytes[i + 1]) { cell += '"'; ++i; }
				else in_quotes = false;
				continue;
			}
			row_started = true;
			if ('"' == c) in_quotes = true;
			else if (',' == c) { row.push_back(cell); cell.clear(); }
			else if ('\r' == c || '\n' == c)
			{
				if ('\r' == c && i + 1 < bytes.size() && '\n' == bytes[i + 1]) ++i;
				row.push_back(cell);
				rows.push_back(row);
				row.clear();
				cell.clear();
				row_started = false;
			}
			else cell += c;
		}
		if (row_started)
		{
			row.push_back(cell);
			rows.push_back(row);
		}
		is_valid = true;
	}
};

CsvParser* Parser(void* ptr)
{
	return static_cast<CsvParser*>(ptr);
}

bool CellNumber(void* ptr, int x, int y, int64_t& integer, double& real)
{
	const std::string* cell = Parser(ptr)->Cell(x, y);
	bool is_real = false;
	return nullptr != cell && ParseNumber(*cell, integer, real, is_real);
}
}

EXPORT void* DLL_CSV_CreateCsvParser()
{
	return new CsvParser();
}

EXPORT void DLL_CSV_DeleteCsvParser(void* obj_ptr)
{
	delete Parser(obj_ptr);
}

EXPORT BOOL32 DLL_CSV_Open(void* obj_ptr, void* file_obj_ptr)
{
	if (nullptr == file_obj_ptr) return false;
	Parser(obj_ptr)->Parse(static_cast<NativeFile*>(file_obj_ptr)->bytes);
	return true;
}

EXPORT void DLL_CSV_GetCellAsBinary(void* obj_ptr, int cell_x, int cell_y, void* dest, int dest_buff_size)
{
	const std::string* cell = Parser(obj_ptr)->Cell(cell_x, cell_y);
	if (nullptr == cell || nullptr == dest) return;
	memcpy(dest, cell->data(), cell->size() < static_cast<size_t>(dest_buff_size) ? cell->size() : dest_buff_size);
}

EXPORT void DLL_CSV_GetCellAsString(void* obj_ptr, int cell_x, int cell_y, char* dest, int dest_buff_size)
{
	const std::string* cell = Parser(obj_ptr)->Cell(cell_x, cell_y);
	CopyString(cell ? *cell : std::string(), dest, dest_buff_size);
}

EXPORT BOOL32 DLL_CSV_GetCellBool(void* obj_ptr, int cell_x, int cell_y)
{
	int64_t integer = 0;
	double real = 0.0;
	if (CellNumber(obj_ptr, cell_x, cell_y, integer, real)) return 0.0 != real;
	const std::string* cell = Parser(obj_ptr)->Cell(cell_x, cell_y);
	return nullptr != cell && 0 == strcasecmp(cell->c_str(), "true");
}

EXPORT int DLL_CSV_GetCellAsInteger(void* obj_ptr, int cell_x, int cell_y)
{
	int64_t integer = 0;
	double real = 0.0;
	return CellNumber(obj_ptr, cell_x, cell_y, integer, real) ? static_cast<int>(integer) : 0;
}

EXPORT float DLL_CSV_GetCellAsReal(void* obj_ptr, int cell_x, int cell_y)
{
	int64_t integer = 0;
	double real = 0.0;
	return CellNumber(obj_ptr, cell_x, cell_y, integer, real) ? static_cast<float>(real) : 0.f;
}

EXPORT int DLL_CSV_GetDataSizeBinary(void* obj_ptr, int cell_x, int cell_y)
{
	const std::string* cell = Parser(obj_ptr)->Cell(cell_x, cell_y);
	return cell ? static_cast<int>(cell->size()) : 0;
}

EXPORT int DLL_CSV_GetDataSizeString(void* obj_ptr, int cell_x, int cell_y)
{
	const std::string* cell = Parser(obj_ptr)->Cell(cell_x, cell_y);
	return cell ? static_cast<int>(cell->size()) + 1 : 0;
}

EXPORT BOOL32 DLL_CSV_IsCellToExistData(void* obj_ptr, int cell_x, int cell_y)
{
	const std::string* cell = Parser(obj_ptr)->Cell(cell_x, cell_y);
	return nullptr != cell && !cell->empty();
}

EXPORT BOOL32 DLL_CSV_IsValid(void* obj_ptr)
{
	return Parser(obj_ptr)->is_valid;
}

EXPORT int DLL_CSV_GetMaxCellX(void* obj_ptr)
{
	size_t max_x = 0;
	for (auto& row : Parser(obj_ptr)->rows) max_x = row.size() > max_x ? row.size() : max_x;
	return static_cast<int>(max_x);
}

EXPORT int DLL_CSV_GetMaxCellY(void* obj_ptr)
{
	return static_cast<int>(Parser(obj_ptr)->rows.size());
}
