// Replacement for the game's KAG scenario engine (DLL_KAG_*, DLL_KAG_TAG_*), written from its
// callers. It reads ';' comments, '*label|title' lines, '@tag attr=value' lines and inline
// [tag attr="value"] tags; the message text around tags is passed over, as only a renderer draws it.
#include "common.h"

#include <algorithm>
#include <cctype>
#include <cstdio>
#include <map>
#include <memory>
#include <set>

typedef BOOL32 (*KagCallBack)(void* tag_support_ptr);
typedef void (*OnLabelCallBack)(void* basic_kagscript_ptr, BOOL32 readed);
typedef void (*ReplaceCallBack)(void* basic_kagscript_ptr, const char* filename, char* dest, int dest_size);
typedef void (*OnScenarioLoadCallBack)(void* basic_kagscript_ptr, const char* filename, const char* labelname);

namespace
{
// A label (is_label) or a tag of a scenario, with the line it stands on.
struct Element
{
	bool is_label;
	std::string name;
	std::vector<std::pair<std::string, std::string>> attributes;
	int line;
};

struct Scenario
{
	std::vector<Element> elements;
	int line_count = 0;
};

struct KagScript
{
	void* tjs_script;
	uint64_t unique_id;
	std::map<uint64_t, std::pair<std::string, KagCallBack>> tags;
	OnLabelCallBack on_label = nullptr;
	ReplaceCallBack replace = nullptr;
	OnScenarioLoadCallBack on_load = nullptr;

	std::map<std::string, std::shared_ptr<Scenario>> cache;
	std::shared_ptr<Scenario> scenario;
	std::string file;
	std::string label;
	size_t cursor = 0;
	bool is_exec = false;

	std::vector<std::pair<std::string, std::string>> passed_labels;
	std::set<std::string> finish_files;
	std::set<std::pair<std::string, std::string>> record_labels;
};

struct TagSupport
{
	KagScript* owner;
	const Element* tag;
	uint64_t key;
};

uint64_t g_next_unique_id = 1;
std::set<KagScript*> g_scripts;

KagScript* Kag(Handle* data)
{
	return static_cast<KagScript*>(data->ptr);
}

// Tag names are matched without regard to case.
uint64_t TagKey(std::string name)
{
	std::transform(name.begin(), name.end(), name.begin(), [](unsigned char c) { return static_cast<char>(tolower(c)); });
	return NameKey(name);
}

void SkipSpaces(const std::string& text, size_t& pos, size_t end)
{
	while (pos < end && isspace(static_cast<unsigned char>(text[pos]))) ++pos;
}

// "name attr=value attr2="quoted value" flag" between pos and end.
Element ParseTag(const std::string& text, size_t pos, size_t end, int line)
{
	Element tag{false, std::string(), {}, line};
	SkipSpaces(text, pos, end);
	while (pos < end && !isspace(static_cast<unsigned char>(text[pos]))) tag.name += text[pos++];
	while (true)
	{
		SkipSpaces(text, pos, end);
		if (pos >= end) break;
		std::string attribute;
		while (pos < end && '=' != text[pos] && !isspace(static_cast<unsigned char>(text[pos]))) attribute += text[pos++];
		size_t after_name = pos;
		SkipSpaces(text, pos, end);
		if (pos >= end || '=' != text[pos])
		{
			tag.attributes.emplace_back(attribute, "true");
			pos = after_name;
			continue;
		}
		++pos;
		SkipSpaces(text, pos, end);
		std::string value;
		if (pos < end && ('"' == text[pos] || '\'' == text[pos]))
		{
			char quote = text[pos++];
			while (pos < end && quote != text[pos]) value += text[pos++];
			++pos;
		}
		else
		{
			while (pos < end && !isspace(static_cast<unsigned char>(text[pos]))) value += text[pos++];
		}
		tag.attributes.emplace_back(attribute, value);
	}
	return tag;
}

std::shared_ptr<Scenario> ParseScenario(const std::string& text)
{
	auto scenario = std::make_shared<Scenario>();
	size_t begin = 0;
	while (begin < text.size())
	{
		size_t end = text.find('\n', begin);
		if (std::string::npos == end) end = text.size();
		size_t line_end = (end > begin && '\r' == text[end - 1]) ? end - 1 : end;
		int line = ++scenario->line_count;

		size_t pos = begin;
		while (pos < line_end && (' ' == text[pos] || '\t' == text[pos])) ++pos;
		if (pos < line_end && ';' == text[pos])
		{
		}
		else if (pos < line_end && '*' == text[pos])
		{
			std::string name = text.substr(pos + 1, line_end - pos - 1);
			name = name.substr(0, name.find('|'));
			while (!name.empty() && isspace(static_cast<unsigned char>(name.back()))) name.pop_back();
			scenario->elements.push_back(Element{true, name, {}, line});
		}
		else if (pos < line_end && '@' == text[pos])
		{
			scenario->elements.push_back(ParseTag(text, pos + 1, line_end, line));
		}
		else
		{
			for (size_t open = text.find('[', pos); open < line_end; open = text.find('[', open))
			{
				size_t close = text.find(']', open);
				if (std::string::npos == close || close > line_end) break;
				scenario->elements.push_back(ParseTag(text, open + 1, close, line));
				open = close + 1;
			}
		}
		begin = end + 1;
	}
	return scenario;
}

void SetScenario(KagScript* kag, const std::shared_ptr<Scenario>& scenario, const std::string& file)
{
	kag->scenario = scenario;
	kag->file = file;
	kag->label.clear();
	kag->cursor = 0;
	kag->is_exec = false;
	if (kag->on_load) kag->on_load(kag, file.c_str(), "");
}

void Load(KagScript* kag, const std::string& file_name)
{
	auto it = kag->cache.find(file_name);
	if (kag->cache.end() == it)
	{
		std::vector<uint8_t> bytes;
		if (!FileSystemRead(TjsScriptFileSystem(kag->tjs_script), file_name, bytes))
		{
			fprintf(stderr, "KAG: scenario not found: %s\n", file_name.c_str());
			return;
		}
		it = kag->cache.emplace(file_name, ParseScenario(std::string(bytes.begin(), bytes.end()))).first;
	}
	SetScenario(kag, it->second, file_name);
}

void WriteString(std::vector<uint8_t>& out, const std::string& text)
{
	uint32_t size = static_cast<uint32_t>(text.size());
	out.insert(out.end(), reinterpret_cast<uint8_t*>(&size), reinterpret_cast<uint8_t*>(&size) + 4);
	out.insert(out.end(), text.begin(), text.end());
}

std::string ReadString(const uint8_t*& pos)
{
	uint32_t size;
	memcpy(&size, pos, 4);
	std::string text(reinterpret_cast<const char*>(pos + 4), size);
	pos += 4 + size;
	return text;
}

uint32_t ReadCount(const uint8_t*& pos)
{
	uint32_t count;
	memcpy(&count, pos, 4);
	pos += 4;
	return count;
}

TagSupport* Support(void* ptr)
{
	return static_cast<TagSupport*>(ptr);
}

const std::string* Attribute(void* ptr, const char* name)
{
	for (auto& attribute : Support(ptr)->tag->attributes)
	{
		if (attribute.first == name) return &attribute.second;
	}
	return nullptr;
}
}

//============================================================================== DLL_KAG_*

EXPORT void DLL_KAG_Create(Handle* tjs_script, Handle* data)
{
	KagScript* kag = new KagScript();
	kag->tjs_script = tjs_script->ptr;
	kag->unique_id = g_next_unique_id++;
	g_scripts.insert(kag);
	data->ptr = kag;
}

EXPORT void DLL_KAG_Delete(Handle* data)
{
	g_scripts.erase(Kag(data));
	delete Kag(data);
	data->ptr = nullptr;
}

EXPORT uint64_t DLL_KAG_GetUniqueID(Handle* data)
{
	return Kag(data)->unique_id;
}

EXPORT uint64_t DLL_KAG_GetUniqueIDFromBasicKagScriptPtr(void* basic_kagscript_ptr)
{
	KagScript* kag = static_cast<KagScript*>(basic_kagscript_ptr);
	return g_scripts.count(kag) ? kag->unique_id : UINT64_MAX;
}

EXPORT void DLL_KAG_SetOnLabelCallBack(Handle* data, OnLabelCallBack call_back)
{
	Kag(data)->on_label = call_back;
}

EXPORT void DLL_KAG_SetReplaceFunction(Handle* data, ReplaceCallBack call_back)
{
	Kag(data)->replace = call_back;
}

EXPORT void DLL_KAG_SetOnScenarioLoadFunction(Handle* data, OnScenarioLoadCallBack call_back)
{
	Kag(data)->on_load = call_back;
}

EXPORT uint64_t DLL_KAG_GetKey(Handle* /*data*/, const char* tag_name)
{
	return TagKey(tag_name);
}

EXPORT uint64_t DLL_KAG_AddTag(Handle* data, const char* tag_name, KagCallBack call_back)
{
	uint64_t key = TagKey(tag_name);
	Kag(data)->tags[key] = std::make_pair(std::string(tag_name), call_back);
	return key;
}

EXPORT void DLL_KAG_RemoveTag(Handle* data, const char* tag_name)
{
	Kag(data)->tags.erase(TagKey(tag_name));
}

EXPORT void DLL_KAG_LoadScenario(Handle* data, const char* file_name)
{
	KagScript* kag = Kag(data);
	std::string name = file_name;
	if (kag->replace)
	{
		// The managed side writes no NUL, so the buffer starts zeroed.
		std::vector<char> buffer(1024, '\0');
		kag->replace(kag, file_name, buffer.data(), static_cast<int>(buffer.size() - 1));
		name = buffer.data();
	}
	Load(kag, name);
}

EXPORT void DLL_KAG_LoadScenarioString(Handle* data, const char* scenario_str)
{
	SetScenario(Kag(data), ParseScenario(scenario_str), std::string());
}

EXPORT void DLL_KAG_GoToLabel(Handle* data, const char* label_name)
{
	KagScript* kag = Kag(data);
	std::string label = ('*' == label_name[0]) ? label_name + 1 : label_name;
	if (!kag->scenario) return;
	if (label.empty())
	{
		kag->cursor = 0;
		return;
	}
	for (size_t i = 0; i < kag->scenario->elements.size(); ++i)
	{
		if (kag->scenario->elements[i].is_label && kag->scenario->elements[i].name == label)
		{
			kag->cursor = i;
			return;
		}
	}
	fprintf(stderr, "KAG: label not found: %s\n", label.c_str());
}

EXPORT void DLL_KAG_ClearScnearioCache(Handle* data)
{
	Kag(data)->cache.clear();
}

EXPORT void DLL_KAG_TextClear(Handle* /*data*/)
{
}

EXPORT BOOL32 DLL_KAG_Exec(Handle* data)
{
	KagScript* kag = Kag(data);
	if (!kag->scenario) return false;
	kag->is_exec = true;
	while (kag->scenario && kag->cursor < kag->scenario->elements.size())
	{
		// Held while a handler runs, as it may load another scenario.
		std::shared_ptr<Scenario> scenario = kag->scenario;
		const Element& element = scenario->elements[kag->cursor++];
		if (element.is_label)
		{
			kag->label = element.name;
			bool readed = kag->record_labels.count(std::make_pair(kag->file, element.name)) > 0;
			if (kag->on_label) kag->on_label(kag, readed);
			kag->passed_labels.emplace_back(kag->file, element.name);
			continue;
		}
		uint64_t key = TagKey(element.name);
		auto it = kag->tags.find(key);
		if (kag->tags.end() == it) continue;
		TagSupport support{kag, &element, key};
		if (!it->second.second(&support))
		{
			kag->is_exec = true;
			return true;
		}
	}
	kag->is_exec = false;
	return false;
}

EXPORT BOOL32 DLL_KAG_IsExecScenario(Handle* data)
{
	return Kag(data)->is_exec;
}

EXPORT int DLL_KAG_GetCurrentLine(Handle* data)
{
	KagScript* kag = Kag(data);
	if (!kag->scenario) return 0;
	if (kag->cursor < kag->scenario->elements.size()) return kag->scenario->elements[kag->cursor].line;
	return kag->scenario->line_count;
}

EXPORT void DLL_KAG_GetCurrentLabel(Handle* data, char* dest, int dest_buff_size)
{
	CopyString(Kag(data)->label, dest, dest_buff_size);
}

EXPORT void DLL_KAG_ClearCallStack(Handle* data)
{
	KagScript* kag = Kag(data);
	kag->record_labels.insert(kag->passed_labels.begin(), kag->passed_labels.end());
	kag->passed_labels.clear();
}

EXPORT void DLL_KAG_AddFinishFile(Handle* data, const char* file_name)
{
	Kag(data)->finish_files.insert(file_name);
}

EXPORT BOOL32 DLL_KAG_GetFinishFile(Handle* data, const char* file_name)
{
	return Kag(data)->finish_files.count(file_name) > 0;
}

EXPORT void DLL_KAG_AddRecordLabel(Handle* data, const char* file_name, const char* label_name)
{
	Kag(data)->record_labels.emplace(file_name, label_name);
}

EXPORT BOOL32 DLL_KAG_GetRecordLabel(Handle* data, const char* file_name, const char* label_name)
{
	return Kag(data)->record_labels.count(std::make_pair(std::string(file_name), std::string(label_name))) > 0;
}

// Layout: uint32 total size, file, label, finish files, record labels (strings as uint32 size + bytes).
EXPORT void* DLL_KAG_CreateSerializeData(Handle* data)
{
	KagScript* kag = Kag(data);
	std::vector<uint8_t>* out = new std::vector<uint8_t>(4, 0);
	WriteString(*out, kag->file);
	WriteString(*out, kag->label);
	uint32_t count = static_cast<uint32_t>(kag->finish_files.size());
	out->insert(out->end(), reinterpret_cast<uint8_t*>(&count), reinterpret_cast<uint8_t*>(&count) + 4);
	for (auto& file : kag->finish_files) WriteString(*out, file);
	count = static_cast<uint32_t>(kag->record_labels.size());
	out->insert(out->end(), reinterpret_cast<uint8_t*>(&count), reinterpret_cast<uint8_t*>(&count) + 4);
	for (auto& record : kag->record_labels)
	{
		WriteString(*out, record.first);
		WriteString(*out, record.second);
	}
	uint32_t size = static_cast<uint32_t>(out->size());
	memcpy(out->data(), &size, 4);
	return out;
}

EXPORT uint32_t DLL_KAG_GetSerializeDataSize(void* serialize_data)
{
	return static_cast<uint32_t>(static_cast<std::vector<uint8_t>*>(serialize_data)->size());
}

EXPORT void DLL_KAG_WriteSerializeData(void* dest, void* serialize_data)
{
	std::vector<uint8_t>* src = static_cast<std::vector<uint8_t>*>(serialize_data);
	if (nullptr != dest) memcpy(dest, src->data(), src->size());
}

EXPORT void DLL_KAG_ReleaseSerializeData(void* serialize_data)
{
	delete static_cast<std::vector<uint8_t>*>(serialize_data);
}

EXPORT void DLL_KAG_Deserialize(Handle* data, const uint8_t* serialize_data)
{
	if (nullptr == serialize_data) return;
	KagScript* kag = Kag(data);
	const uint8_t* pos = serialize_data + 4;
	std::string file = ReadString(pos);
	std::string label = ReadString(pos);
	kag->finish_files.clear();
	for (uint32_t count = ReadCount(pos); 0 < count; --count) kag->finish_files.insert(ReadString(pos));
	kag->record_labels.clear();
	for (uint32_t count = ReadCount(pos); 0 < count; --count)
	{
		std::string record_file = ReadString(pos);
		kag->record_labels.emplace(record_file, ReadString(pos));
	}
	kag->passed_labels.clear();
	if (!file.empty()) Load(kag, file);
	kag->label = label;
}

//============================================================================== DLL_KAG_TAG_*

EXPORT BOOL32 DLL_KAG_TAG_IsValid(void* ptr, const char* tag_name)
{
	return nullptr != Attribute(ptr, tag_name);
}

EXPORT BOOL32 DLL_KAG_TAG_GetTagProperty(void* ptr, const char* tag_name, Handle* var_data)
{
	const std::string* value = Attribute(ptr, tag_name);
	if (nullptr == value) return false;
	VariantSetString(static_cast<Variant*>(var_data->ptr), *value);
	return true;
}

EXPORT uint64_t DLL_KAG_TAG_GetTagKey(void* ptr)
{
	return Support(ptr)->key;
}

EXPORT uint64_t DLL_KAG_TAG_GetClassUniqueid(void* ptr)
{
	return Support(ptr)->owner->unique_id;
}

EXPORT void DLL_KAG_TAG_CreateTagList(void* /*ptr*/)
{
	// The attributes are kept in written order already.
}

EXPORT int DLL_KAG_TAG_GetListCount(void* ptr)
{
	return static_cast<int>(Support(ptr)->tag->attributes.size());
}

EXPORT void DLL_KAG_TAG_GetListNameAt(void* ptr, int no, char* dest, int dest_buff_size)
{
	auto& attributes = Support(ptr)->tag->attributes;
	CopyString((0 <= no && static_cast<size_t>(no) < attributes.size()) ? attributes[no].first : std::string(), dest, dest_buff_size);
}

EXPORT void DLL_KAG_TAG_GetListElmAt(void* ptr, int no, char* dest, int dest_buff_size)
{
	auto& attributes = Support(ptr)->tag->attributes;
	CopyString((0 <= no && static_cast<size_t>(no) < attributes.size()) ? attributes[no].second : std::string(), dest, dest_buff_size);
}
