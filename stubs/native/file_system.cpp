// Replacement for the game's native module: folder and archive (zip, read with libzip) file
// systems, and the file objects they open (DLL_FileSystem_*, DLL_File_*).
#include "common.h"

#include <algorithm>
#include <filesystem>
#include <fstream>
#include <map>
#include <memory>
#include <set>
#include <zip.h>

namespace fs = std::filesystem;

namespace
{
std::string Lower(std::string text)
{
	std::transform(text.begin(), text.end(), text.begin(), [](unsigned char c) { return static_cast<char>(tolower(c)); });
	return text;
}

// "a\\B/c" -> "a/b/c" (lower case, no empty parts)
std::string NormalizeKey(const std::string& name)
{
	std::string key;
	for (char c : name)
	{
		char d = ('\\' == c) ? '/' : c;
		if ('/' == d && (key.empty() || '/' == key.back())) continue;
		key += d;
	}
	while (!key.empty() && '/' == key.back()) key.pop_back();
	return Lower(key);
}

// Follows key part by part from dir, each matched without regard to case.
bool Resolve(const fs::path& dir, const std::string& key, fs::path& found)
{
	found = dir;
	size_t begin = 0;
	while (begin <= key.size() && !key.empty())
	{
		size_t end = key.find('/', begin);
		if (std::string::npos == end) end = key.size();
		std::string part = key.substr(begin, end - begin);
		begin = end + 1;
		if ("." == part || ".." == part)
		{
			found /= part;
			continue;
		}
		std::error_code error;
		bool matched = false;
		for (fs::directory_iterator it(found, error), last; !error && it != last; it.increment(error))
		{
			if (Lower(it->path().filename().string()) == part)
			{
				found = it->path();
				matched = true;
				break;
			}
		}
		if (!matched) return false;
	}
	return true;
}

// A folder or an archive added to a file system.
class Root
{
public:
	virtual ~Root() {}
	// key: normalized path inside the root; out null only checks that the file is there
	virtual bool Read(const std::string& key, std::vector<uint8_t>* out) = 0;
	virtual bool IsDir(const std::string& key) = 0;
	virtual void Dirs(std::vector<std::string>& out) = 0;
};

class FolderRoot : public Root
{
public:
	explicit FolderRoot(const fs::path& path) : path_(path) {}

	bool Read(const std::string& key, std::vector<uint8_t>* out) override
	{
		fs::path found;
		if (!Resolve(path_, key, found) || !fs::is_regular_file(found)) return false;
		if (nullptr == out) return true;
		std::ifstream stream(found, std::ios::binary);
		out->assign(std::istreambuf_iterator<char>(stream), std::istreambuf_iterator<char>());
		return true;
	}

	bool IsDir(const std::string& key) override
	{
		fs::path found;
		return Resolve(path_, key, found) && fs::is_directory(found);
	}

	void Dirs(std::vector<std::string>& out) override
	{
		std::error_code error;
		for (auto it = fs::recursive_directory_iterator(path_, error); it != fs::recursive_directory_iterator(); it.increment(error))
		{
			if (it->is_directory()) out.push_back(NormalizeKey(fs::relative(it->path(), path_).generic_string()));
		}
	}

private:
	fs::path path_;
};

class ArchiveRoot : public Root
{
public:
	explicit ArchiveRoot(zip_t* archive) : archive_(archive)
	{
		zip_int64_t count = zip_get_num_entries(archive_, 0);
		for (zip_int64_t i = 0; i < count; ++i)
		{
			std::string name = zip_get_name(archive_, i, 0);
			std::string key = NormalizeKey(name);
			if (!name.empty() && '/' != name.back()) entries_.emplace(key, i);
			else dirs_.insert(key);
			for (size_t slash = key.find('/'); std::string::npos != slash; slash = key.find('/', slash + 1))
			{
				dirs_.insert(key.substr(0, slash));
			}
		}
	}

	~ArchiveRoot() override
	{
		zip_close(archive_);
	}

	bool Read(const std::string& key, std::vector<uint8_t>* out) override
	{
		auto it = entries_.find(key);
		if (entries_.end() == it) return false;
		if (nullptr == out) return true;

		zip_stat_t stat;
		zip_file_t* file = zip_fopen_index(archive_, it->second, 0);
		if (nullptr == file || 0 != zip_stat_index(archive_, it->second, 0, &stat))
		{
			if (file) zip_fclose(file);
			return false;
		}
		out->resize(stat.size);
		zip_int64_t read = stat.size ? zip_fread(file, out->data(), stat.size) : 0;
		zip_fclose(file);
		if (0 > read) return false;
		out->resize(static_cast<size_t>(read));
		return true;
	}

	bool IsDir(const std::string& key) override
	{
		return dirs_.count(key) > 0;
	}

	void Dirs(std::vector<std::string>& out) override
	{
		out.insert(out.end(), dirs_.begin(), dirs_.end());
	}

private:
	zip_t* archive_;
	std::map<std::string, zip_uint64_t> entries_;
	std::set<std::string> dirs_;
};
}

// A folder or archive file system: roots tried in the order added, then the auto paths for bare names.
class FileSystem
{
public:
	explicit FileSystem(bool is_archive) : is_archive_(is_archive), base_(fs::current_path()) {}

	bool SetBase(const std::string& path)
	{
		fs::path base = fs::absolute(path);
		if (!fs::is_directory(base)) return false;
		base_ = base;
		return true;
	}

	bool AddRoot(const std::string& path)
	{
		fs::path full;
		if (!Resolve(base_, NormalizeKey(path), full)) return false;
		if (!is_archive_)
		{
			if (!fs::is_directory(full)) return false;
			roots_.emplace_back(new FolderRoot(full));
			return true;
		}
		int error = 0;
		zip_t* archive = zip_open(full.string().c_str(), ZIP_RDONLY, &error);
		if (nullptr == archive) return false;
		roots_.emplace_back(new ArchiveRoot(archive));
		return true;
	}

	bool AddAutoPath(const std::string& path)
	{
		std::string key = NormalizeKey(path);
		bool found = false;
		for (auto& root : roots_)
		{
			if (root->IsDir(key))
			{
				autos_.emplace_back(root.get(), key);
				found = true;
			}
		}
		return found;
	}

	void AddAutoPathForAllFolder()
	{
		for (auto& root : roots_)
		{
			std::vector<std::string> dirs;
			root->Dirs(dirs);
			for (auto& dir : dirs) autos_.emplace_back(root.get(), dir);
		}
	}

	bool Read(const std::string& name, std::vector<uint8_t>* out)
	{
		std::string key = NormalizeKey(name);
		if (key.empty()) return false;
		for (auto& root : roots_)
		{
			if (root->Read(key, out)) return true;
		}
		for (auto& autopath : autos_)
		{
			if (autopath.first->Read(autopath.second + "/" + key, out)) return true;
		}
		return false;
	}

private:
	bool is_archive_;
	fs::path base_;
	std::vector<std::unique_ptr<Root>> roots_;
	std::vector<std::pair<Root*, std::string>> autos_;
};

bool FileSystemRead(FileSystem* file_system, const std::string& name, std::vector<uint8_t>& out)
{
	return nullptr != file_system && file_system->Read(name, &out);
}

namespace
{
FileSystem* Fs(Handle* data)
{
	return static_cast<FileSystem*>(data->ptr);
}
}

//============================================================================== DLL_FileSystem_*

EXPORT void DLL_FileSystem_CreatemWindowsSystem(Handle* data)
{
	data->ptr = new FileSystem(false);
}

EXPORT void DLL_FileSystem_CreateArchiveSystem(Handle* data)
{
	data->ptr = new FileSystem(true);
}

EXPORT void DLL_FileSystem_DeleteFileSystem(Handle* data)
{
	delete Fs(data);
	data->ptr = nullptr;
}

EXPORT BOOL32 DLL_FileSystem_IsValid(Handle* data)
{
	return nullptr != data->ptr;
}

EXPORT void DLL_FileSystem_AddAutoPathForAllFolder(Handle* data)
{
	Fs(data)->AddAutoPathForAllFolder();
}

EXPORT BOOL32 DLL_FileSystem_AddFolder(Handle* data, const char* path)
{
	return Fs(data)->AddRoot(path);
}

EXPORT BOOL32 DLL_FileSystem_AddArchive(Handle* data, const char* path)
{
	return Fs(data)->AddRoot(path);
}

EXPORT BOOL32 DLL_FileSystem_AddAutoPath(Handle* data, const char* path)
{
	return Fs(data)->AddAutoPath(path);
}

EXPORT BOOL32 DLL_FileSystem_SetBaseDirectory(Handle* data, const char* path)
{
	return Fs(data)->SetBase(path);
}

EXPORT void DLL_FileSystem_GetFile(Handle* data, const char* file_name, Handle* result)
{
	NativeFile* file = new NativeFile();
	if (!Fs(data)->Read(file_name, &file->bytes))
	{
		delete file;
		file = nullptr;
	}
	result->ptr = file;
}

EXPORT BOOL32 DLL_FileSystem_IsExistentFile(Handle* data, const char* file_name)
{
	return Fs(data)->Read(file_name, nullptr);
}

//============================================================================== DLL_File_*

namespace
{
NativeFile* File(Handle* data)
{
	return static_cast<NativeFile*>(data->ptr);
}
}

EXPORT BOOL32 DLL_File_IsValid(Handle* data)
{
	return nullptr != data->ptr;
}

EXPORT BOOL32 DLL_File_SetSeek(Handle* data, int64_t seek, BOOL32 absolute_move)
{
	NativeFile* file = File(data);
	int64_t pos = absolute_move ? seek : file->pos + seek;
	if (0 > pos || static_cast<int64_t>(file->bytes.size()) < pos) return false;
	file->pos = pos;
	return true;
}

EXPORT int64_t DLL_File_Read(Handle* data, void* dest, int64_t read_size)
{
	NativeFile* file = File(data);
	int64_t size = std::min<int64_t>(read_size, static_cast<int64_t>(file->bytes.size()) - file->pos);
	if (0 >= size) return 0;
	memcpy(dest, file->bytes.data() + file->pos, static_cast<size_t>(size));
	file->pos += size;
	return size;
}

EXPORT int64_t DLL_File_GetTell(Handle* data)
{
	return File(data)->pos;
}

EXPORT int64_t DLL_File_GetSize(Handle* data)
{
	return static_cast<int64_t>(File(data)->bytes.size());
}

EXPORT void DLL_File_CloseFile(Handle* data)
{
	delete File(data);
	data->ptr = nullptr;
}
