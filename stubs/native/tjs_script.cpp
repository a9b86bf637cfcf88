// Plain stand-in for the game's TJS2 script engine (DLL_TJS_Variant_*, DLL_TJS_Script_*,
// DLL_TJS_ParamAccess_*): not TJS2, only what the project's callers use. Statements separated by
// ';'; integer, real and string literals; + - * / with the usual precedence, parentheses and unary
// minus ('+' joins text when either side is a string, '/' gives a real); and calls name(arg, ...)
// of functions registered with AddMemberFunction, each through its native callback.
#include "common.h"

#include <cctype>
#include <cmath>
#include <cstdio>
#include <map>
#include <stdexcept>

typedef void (*FunctionCallBack)(void* param_access_ptr, void* result);

namespace
{
struct Script
{
	FileSystem* file_system;
	uint64_t unique_id;
	std::map<std::string, std::pair<uint64_t, FunctionCallBack>> functions;
};

struct ParamAccess
{
	std::vector<Variant*> args;
	uint64_t class_unique_id;
	uint64_t name_key;
};

uint64_t g_next_unique_id = 1;

Variant* Var(Handle* data)
{
	return static_cast<Variant*>(data->ptr);
}

int64_t AsInteger(const Variant& v)
{
	int64_t integer = 0;
	double real = 0.0;
	bool is_real = false;
	switch (v.type)
	{
	case Variant::kInteger: return v.integer;
	case Variant::kReal: return static_cast<int64_t>(v.real);
	case Variant::kString: return ParseNumber(v.str, integer, real, is_real) ? integer : 0;
	default: return 0;
	}
}

double AsReal(const Variant& v)
{
	int64_t integer = 0;
	double real = 0.0;
	bool is_real = false;
	switch (v.type)
	{
	case Variant::kInteger: return static_cast<double>(v.integer);
	case Variant::kReal: return v.real;
	case Variant::kString: return ParseNumber(v.str, integer, real, is_real) ? real : 0.0;
	default: return 0.0;
	}
}

std::string AsString(const Variant& v)
{
	char text[64];
	switch (v.type)
	{
	case Variant::kString: return v.str;
	case Variant::kInteger: snprintf(text, sizeof(text), "%lld", static_cast<long long>(v.integer)); return text;
	case Variant::kReal: snprintf(text, sizeof(text), "%.15g", v.real); return text;
	default: return std::string();
	}
}

bool IsReal(const Variant& v)
{
	int64_t integer = 0;
	double real = 0.0;
	bool is_real = false;
	return Variant::kReal == v.type || (Variant::kString == v.type && ParseNumber(v.str, integer, real, is_real) && is_real);
}

Variant Integer(int64_t value)
{
	Variant v;
	v.type = Variant::kInteger;
	v.integer = value;
	return v;
}

Variant Real(double value)
{
	Variant v;
	v.type = Variant::kReal;
	v.real = value;
	return v;
}

// Recursive descent over the script text.
class Parser
{
public:
	Parser(Script* script, const std::string& text) : script_(script), text_(text) {}

	Variant Run()
	{
		Variant last;
		while (true)
		{
			Skip();
			if (pos_ >= text_.size()) break;
			if (';' == text_[pos_]) { ++pos_; continue; }
			last = Expression();
			Skip();
			if (pos_ < text_.size() && ';' != text_[pos_]) Fail("';' expected");
		}
		return last;
	}

private:
	[[noreturn]] void Fail(const char* message)
	{
		throw std::runtime_error(std::string(message) + " at " + std::to_string(pos_));
	}

	void Skip()
	{
		while (pos_ < text_.size() && isspace(static_cast<unsigned char>(text_[pos_]))) ++pos_;
	}

	bool Accept(char c)
	{
		Skip();
		if (pos_ < text_.size() && c == text_[pos_]) { ++pos_; return true; }
		return false;
	}

	Variant Expression()
	{
		Variant left = Term();
		while (true)
		{
			if (Accept('+'))
			{
				Variant right = Term();
				if (Variant::kString == left.type || Variant::kString == right.type)
				{
					std::string joined = AsString(left) + AsString(right);
					left = Variant();
					VariantSetString(&left, joined);
				}
				else if (IsReal(left) || IsReal(right)) left = Real(AsReal(left) + AsReal(right));
				else left = Integer(AsInteger(left) + AsInteger(right));
			}
			else if (Accept('-'))
			{
				Variant right = Term();
				left = (IsReal(left) || IsReal(right)) ? Real(AsReal(left) - AsReal(right)) : Integer(AsInteger(left) - AsInteger(right));
			}
			else return left;
		}
	}

	Variant Term()
	{
		Variant left = Unary();
		while (true)
		{
			if (Accept('*'))
			{
				Variant right = Unary();
				left = (IsReal(left) || IsReal(right)) ? Real(AsReal(left) * AsReal(right)) : Integer(AsInteger(left) * AsInteger(right));
			}
			else if (Accept('/'))
			{
				Variant right = Unary();
				left = Real(AsReal(left) / AsReal(right));
			}
			else return left;
		}
	}

	Variant Unary()
	{
		if (Accept('-'))
		{
			Variant value = Unary();
			return IsReal(value) ? Real(-AsReal(value)) : Integer(-AsInteger(value));
		}
		if (Accept('+')) return Unary();
		return Primary();
	}

	Variant Primary()
	{
		Skip();
		if (pos_ >= text_.size()) Fail("value expected");
		char c = text_[pos_];
		if (Accept('('))
		{
			Variant value = Expression();
			if (!Accept(')')) Fail("')' expected");
			return value;
		}
		if ('"' == c || '\'' == c) return String(c);
		if (isdigit(static_cast<unsigned char>(c)) || '.' == c) return Number();
		if (isalpha(static_cast<unsigned char>(c)) || '_' == c) return Call();
		Fail("unexpected character");
	}

	Variant String(char quote)
	{
		std::string value;
		for (++pos_; pos_ < text_.size() && quote != text_[pos_]; ++pos_)
		{
			char c = text_[pos_];
			if ('\\' == c && pos_ + 1 < text_.size())
			{
				c = text_[++pos_];
				c = ('n' == c) ? '\n' : ('t' == c) ? '\t' : c;
			}
			value += c;
		}
		if (pos_ >= text_.size()) Fail("unterminated string");
		++pos_;
		Variant v;
		VariantSetString(&v, value);
		return v;
	}

	Variant Number()
	{
		size_t begin = pos_;
		bool is_real = false;
		while (pos_ < text_.size() && (isdigit(static_cast<unsigned char>(text_[pos_])) || '.' == text_[pos_]))
		{
			is_real = is_real || '.' == text_[pos_];
			++pos_;
		}
		std::string digits = text_.substr(begin, pos_ - begin);
		return is_real ? Real(strtod(digits.c_str(), nullptr)) : Integer(strtoll(digits.c_str(), nullptr, 10));
	}

	Variant Call()
	{
		size_t begin = pos_;
		while (pos_ < text_.size() && (isalnum(static_cast<unsigned char>(text_[pos_])) || '_' == text_[pos_])) ++pos_;
		std::string name = text_.substr(begin, pos_ - begin);
		if (!Accept('(')) Fail("'(' expected");

		std::vector<Variant> args;
		if (!Accept(')'))
		{
			do args.push_back(Expression()); while (Accept(','));
			if (!Accept(')')) Fail("')' expected");
		}

		Variant result;
		auto it = script_->functions.find(name);
		if (script_->functions.end() == it) return result;

		ParamAccess access{{}, script_->unique_id, it->second.first};
		for (auto& arg : args) access.args.push_back(&arg);
		it->second.second(&access, &result);
		return result;
	}

	Script* script_;
	const std::string& text_;
	size_t pos_ = 0;
};

Script* ScriptOf(Handle* data)
{
	return static_cast<Script*>(data->ptr);
}

void Run(Handle* data, const std::string& text, void* result)
{
	try
	{
		Variant value = Parser(ScriptOf(data), text).Run();
		if (nullptr != result) *static_cast<Variant*>(result) = value;
	}
	catch (const std::exception& error)
	{
		fprintf(stderr, "TJS: %s\n", error.what());
	}
}
}

void VariantSetString(Variant* v, const std::string& value)
{
	v->type = Variant::kString;
	v->str = value;
}

FileSystem* TjsScriptFileSystem(void* tjs_script)
{
	return static_cast<Script*>(tjs_script)->file_system;
}

//============================================================================== DLL_TJS_Variant_*

EXPORT void DLL_TJS_Variant_Create(Handle* data)
{
	data->ptr = new Variant();
}

EXPORT void DLL_TJS_Variant_Delete(Handle* data)
{
	delete Var(data);
	data->ptr = nullptr;
}

EXPORT void DLL_TJS_Variant_Reference(Handle* data, void* tjs_variant_ptr)
{
	data->ptr = tjs_variant_ptr;
}

EXPORT void DLL_TJS_Variant_Clear(Handle* data)
{
	*Var(data) = Variant();
}

EXPORT int DLL_TJS_Variant_AsInteger(Handle* data)
{
	return static_cast<int>(AsInteger(*Var(data)));
}

EXPORT float DLL_TJS_Variant_AsReal(Handle* data)
{
	return static_cast<float>(AsReal(*Var(data)));
}

EXPORT void DLL_TJS_Variant_AsString(Handle* data, char* dest, int dest_buff_size)
{
	CopyString(AsString(*Var(data)), dest, dest_buff_size);
}

EXPORT void DLL_TJS_Variant_SetInteger(Handle* data, int value)
{
	*Var(data) = Integer(value);
}

EXPORT void DLL_TJS_Variant_SetReal(Handle* data, float value)
{
	*Var(data) = Real(value);
}

EXPORT void DLL_TJS_Variant_SetString(Handle* data, const char* value)
{
	VariantSetString(Var(data), value ? value : "");
}

EXPORT int DLL_TJS_Variant_GetTJSType(Handle* data)
{
	return Var(data)->type;
}

//============================================================================== DLL_TJS_Script_*

EXPORT void DLL_TJS_Script_Create(Handle* file_system, Handle* data)
{
	data->ptr = new Script{static_cast<FileSystem*>(file_system->ptr), g_next_unique_id++, {}};
}

EXPORT void DLL_TJS_Script_Delete(Handle* data)
{
	delete ScriptOf(data);
	data->ptr = nullptr;
}

EXPORT uint64_t DLL_TJS_Script_AddMemberFunction(Handle* data, const char* function_name, FunctionCallBack call_back)
{
	uint64_t key = NameKey(function_name);
	ScriptOf(data)->functions[function_name] = std::make_pair(key, call_back);
	return key;
}

EXPORT void DLL_TJS_Script_ExecScript(Handle* data, const char* exec_str, void* result)
{
	Run(data, exec_str ? exec_str : "", result);
}

EXPORT void DLL_TJS_Script_ExecScriptFile(Handle* data, Handle* file, void* result)
{
	if (nullptr == file->ptr) return;
	std::vector<uint8_t>& bytes = static_cast<NativeFile*>(file->ptr)->bytes;
	Run(data, std::string(bytes.begin(), bytes.end()), result);
}

EXPORT void DLL_TJS_Script_EvalScript(Handle* data, const char* eval_str, void* result)
{
	Run(data, eval_str ? eval_str : "", result);
}

EXPORT uint64_t DLL_TJS_Script_GetUniqueID(Handle* data)
{
	return ScriptOf(data)->unique_id;
}

//============================================================================== DLL_TJS_ParamAccess_*

EXPORT int DLL_TJS_ParamAccess_Size(void* ptr)
{
	return static_cast<int>(static_cast<ParamAccess*>(ptr)->args.size());
}

EXPORT void* DLL_TJS_ParamAccess_At(void* ptr, int num)
{
	ParamAccess* access = static_cast<ParamAccess*>(ptr);
	return (0 <= num && static_cast<size_t>(num) < access->args.size()) ? access->args[num] : nullptr;
}

EXPORT uint64_t DLL_TJS_ParamAccess_GetClassUniqueId(void* ptr)
{
	return static_cast<ParamAccess*>(ptr)->class_unique_id;
}

EXPORT uint64_t DLL_TJS_ParamAccess_GetNameKey(void* ptr)
{
	return static_cast<ParamAccess*>(ptr)->name_key;
}
