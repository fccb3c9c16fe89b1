/*
 * Stand-in for WMVCore.dll of the Windows Media Format SDK: WMCreateEditor and the metadata editor
 * that src/WMMetadataEditor.cs calls, for ASF (WMA) files. Built as libWMVCore.so, which Mono's
 * DllImport finds for "WMVCore.dll". Each object is a plain C object of vtables that Mono calls as
 * a COM object: IUnknown's three slots, then the methods in the order that WMMetadataEditor.cs
 * declares them. Methods return 0 for success; Mono passes one trailing pointer for a return
 * value, which is ignored here. Slots that the program does not call return E_NOTIMPL.
 */
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint32_t HRESULT;

#define S_OK                0x00000000u
#define E_NOTIMPL           0x80004001u
#define E_NOINTERFACE       0x80004002u
#define E_OUTOFMEMORY       0x8007000Eu
#define E_BUFFERTOOSMALL    0x8007007Au
#define NS_E_FILE_OPEN      0xC00D001Du
#define NS_E_INVALID_FORMAT 0xC00D0BBDu
#define ASF_E_NOTFOUND      0xC00D07F0u

/* A GUID as it lies in memory and in an ASF file. */
#define GUID_BYTES(a, b, c, d0, d1, d2, d3, d4, d5, d6, d7) { \
	(a) & 0xff, ((a) >> 8) & 0xff, ((a) >> 16) & 0xff, ((a) >> 24) & 0xff, \
	(b) & 0xff, ((b) >> 8) & 0xff, (c) & 0xff, ((c) >> 8) & 0xff, d0, d1, d2, d3, d4, d5, d6, d7 }

static const uint8_t IID_IUnknown[16] = GUID_BYTES(0x00000000, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);
static const uint8_t IID_IWMMetadataEditor[16] = GUID_BYTES(0x96406BD9, 0x2B2B, 0x11D3, 0xB3, 0x6B, 0x00, 0xC0, 0x4F, 0x61, 0x08, 0xFF);
static const uint8_t IID_IWMHeaderInfo3[16] = GUID_BYTES(0x15CC68E3, 0x27CC, 0x4ECD, 0xB2, 0x22, 0x3F, 0x5D, 0x02, 0xD8, 0x0B, 0xD5);

static const uint8_t ASF_Header_Object[16] = GUID_BYTES(0x75B22630, 0x668E, 0x11CF, 0xA6, 0xD9, 0x00, 0xAA, 0x00, 0x62, 0xCE, 0x6C);
static const uint8_t ASF_File_Properties_Object[16] = GUID_BYTES(0x8CABDCA1, 0xA947, 0x11CF, 0x8E, 0xE4, 0x00, 0xC0, 0x0C, 0x20, 0x53, 0x65);
static const uint8_t ASF_Content_Description_Object[16] = GUID_BYTES(0x75B22633, 0x668E, 0x11CF, 0xA6, 0xD9, 0x00, 0xAA, 0x00, 0x62, 0xCE, 0x6C);
static const uint8_t ASF_Marker_Object[16] = GUID_BYTES(0xF487CD01, 0xA951, 0x11CF, 0x8E, 0xE6, 0x00, 0xC0, 0x0C, 0x20, 0x53, 0x65);
static const uint8_t ASF_Reserved_4[16] = GUID_BYTES(0x4CFEDB20, 0x75F6, 0x11CF, 0x9C, 0x0F, 0x00, 0xA0, 0xC9, 0x03, 0x49, 0xCB);
static const uint8_t ASF_Script_Command_Object[16] = GUID_BYTES(0x1EFB1A30, 0x0B62, 0x11D0, 0xA3, 0x9B, 0x00, 0xA0, 0xC9, 0x03, 0x48, 0xF6);
static const uint8_t ASF_Reserved_3[16] = GUID_BYTES(0x4B1ACBE3, 0x100B, 0x11D0, 0xA3, 0x9B, 0x00, 0xA0, 0xC9, 0x03, 0x48, 0xF6);

/* WMT_ATTR_DATATYPE */
enum { TYPE_DWORD = 0, TYPE_STRING = 1, TYPE_BOOL = 3, TYPE_QWORD = 4 };

/* A marker or a script command added before Flush; times in 100-ns units. */
typedef struct Entry {
	uint16_t *type;
	uint16_t *name;
	uint64_t time;
} Entry;

typedef struct Editor {
	void **editorVtbl;
	void **headerVtbl;
	uint32_t refs;
	char *path;
	uint8_t *header;
	uint64_t headerSize;
	size_t filePropertiesOffset;
	size_t contentDescriptionOffset;
	Entry *markers;
	size_t markerCount;
	Entry *scripts;
	size_t scriptCount;
} Editor;

static uint16_t rd16(const uint8_t *p) { return (uint16_t)(p[0] | p[1] << 8); }
static uint32_t rd32(const uint8_t *p) { return (uint32_t)rd16(p) | (uint32_t)rd16(p + 2) << 16; }
static uint64_t rd64(const uint8_t *p) { return (uint64_t)rd32(p) | (uint64_t)rd32(p + 4) << 32; }
static void wr16(uint8_t *p, uint16_t v) { p[0] = v & 0xff; p[1] = v >> 8; }
static void wr32(uint8_t *p, uint32_t v) { wr16(p, v & 0xffff); wr16(p + 2, v >> 16); }
static void wr64(uint8_t *p, uint64_t v) { wr32(p, (uint32_t)v); wr32(p + 4, (uint32_t)(v >> 32)); }

/* Length in characters of a UTF-16 string with its terminator. */
static size_t wlen(const uint16_t *s)
{
	size_t n = 0;
	while (s[n]) n++;
	return n + 1;
}

static uint16_t *wdup(const uint16_t *s)
{
	size_t n = wlen(s);
	uint16_t *copy = malloc(n * 2);
	if (copy) memcpy(copy, s, n * 2);
	return copy;
}

/* True when the UTF-16 string equals the ASCII one. */
static int wequals(const uint16_t *s, const char *ascii)
{
	while (*ascii && *s == (uint8_t)*ascii) { s++; ascii++; }
	return *s == 0 && *ascii == 0;
}

static char *utf8(const uint16_t *s)
{
	char *out = malloc(wlen(s) * 3 + 1), *p = out;
	if (!out) return NULL;
	for (; *s; s++) {
		uint32_t c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) {
			c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00);
			s++;
		}
		if (c < 0x80) *p++ = (char)c;
		else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
		else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
		else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 0x3F)); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
	}
	*p = 0;
	return out;
}

static void clearEntries(Entry **entries, size_t *count)
{
	for (size_t i = 0; i < *count; i++) { free((*entries)[i].type); free((*entries)[i].name); }
	free(*entries);
	*entries = NULL;
	*count = 0;
}

static void closeFile(Editor *editor)
{
	free(editor->path);
	free(editor->header);
	editor->path = NULL;
	editor->header = NULL;
	editor->headerSize = 0;
	editor->filePropertiesOffset = editor->contentDescriptionOffset = 0;
	clearEntries(&editor->markers, &editor->markerCount);
	clearEntries(&editor->scripts, &editor->scriptCount);
}

static Editor *fromHeader(void *self) { return (Editor *)((uint8_t *)self - offsetof(Editor, headerVtbl)); }

/* IUnknown, shared by both vtables through the Editor they point into. */
static HRESULT queryInterface(Editor *editor, const uint8_t *iid, void **object)
{
	if (memcmp(iid, IID_IUnknown, 16) == 0 || memcmp(iid, IID_IWMMetadataEditor, 16) == 0)
		*object = &editor->editorVtbl;
	else if (memcmp(iid, IID_IWMHeaderInfo3, 16) == 0)
		*object = &editor->headerVtbl;
	else {
		*object = NULL;
		return E_NOINTERFACE;
	}
	editor->refs++;
	return S_OK;
}

static uint32_t release(Editor *editor)
{
	uint32_t refs = --editor->refs;
	if (refs == 0) {
		closeFile(editor);
		free(editor);
	}
	return refs;
}

static HRESULT editorQueryInterface(void *self, const uint8_t *iid, void **object) { return queryInterface(self, iid, object); }
static uint32_t editorAddRef(void *self) { return ++((Editor *)self)->refs; }
static uint32_t editorRelease(void *self) { return release(self); }
static HRESULT headerQueryInterface(void *self, const uint8_t *iid, void **object) { return queryInterface(fromHeader(self), iid, object); }
static uint32_t headerAddRef(void *self) { return ++fromHeader(self)->refs; }
static uint32_t headerRelease(void *self) { return release(fromHeader(self)); }
static HRESULT notImplemented(void) { return E_NOTIMPL; }

/* Reads the header object of the file and finds the objects that are read later. */
static HRESULT readHeader(Editor *editor)
{
	uint8_t head[30];
	FILE *file;
	if (!(file = fopen(editor->path, "rb"))) return NS_E_FILE_OPEN;
	if (fread(head, 1, 30, file) != 30 || memcmp(head, ASF_Header_Object, 16) != 0
		|| (editor->headerSize = rd64(head + 16)) < 30 || editor->headerSize > (1u << 30)
		|| !(editor->header = malloc(editor->headerSize))) {
		fclose(file);
		return NS_E_INVALID_FORMAT;
	}
	memcpy(editor->header, head, 30);
	if (fread(editor->header + 30, 1, editor->headerSize - 30, file) != editor->headerSize - 30) {
		fclose(file);
		return NS_E_INVALID_FORMAT;
	}
	fclose(file);
	for (size_t offset = 30; offset + 24 <= editor->headerSize;) {
		uint64_t size = rd64(editor->header + offset + 16);
		if (size < 24 || size > editor->headerSize - offset) return NS_E_INVALID_FORMAT;
		if (memcmp(editor->header + offset, ASF_File_Properties_Object, 16) == 0 && size >= 104)
			editor->filePropertiesOffset = offset;
		else if (memcmp(editor->header + offset, ASF_Content_Description_Object, 16) == 0 && size >= 34)
			editor->contentDescriptionOffset = offset;
		offset += size;
	}
	return editor->filePropertiesOffset ? S_OK : NS_E_INVALID_FORMAT;
}

static HRESULT editorOpen(void *self, const uint16_t *path, void *result)
{
	Editor *editor = self;
	(void)result;
	closeFile(editor);
	if (!(editor->path = utf8(path))) return E_OUTOFMEMORY;
	return readHeader(editor);
}

static HRESULT editorClose(void *self, void *result)
{
	(void)result;
	closeFile(self);
	return S_OK;
}

/* The Marker Object for the added markers; presentation times include the file's preroll. */
static size_t markerObject(Editor *editor, uint8_t *out, uint64_t preroll)
{
	size_t size = 48;
	for (size_t i = 0; i < editor->markerCount; i++) size += 30 + wlen(editor->markers[i].name) * 2;
	if (out) {
		uint8_t *p = out + 48;
		memcpy(out, ASF_Marker_Object, 16);
		wr64(out + 16, size);
		memcpy(out + 24, ASF_Reserved_4, 16);
		wr32(out + 40, (uint32_t)editor->markerCount);
		wr16(out + 44, 0);
		wr16(out + 46, 0);
		for (size_t i = 0; i < editor->markerCount; i++) {
			size_t n = wlen(editor->markers[i].name);
			uint64_t time = editor->markers[i].time + preroll;
			wr64(p, 0);
			wr64(p + 8, time);
			wr16(p + 16, (uint16_t)(12 + n * 2));
			wr32(p + 18, (uint32_t)(time / 10000));
			wr32(p + 22, 0);
			wr32(p + 26, (uint32_t)n);
			memcpy(p + 30, editor->markers[i].name, n * 2);
			p += 30 + n * 2;
		}
	}
	return size;
}

/* The Script Command Object: the distinct command types, then the commands in milliseconds. */
static size_t scriptObject(Editor *editor, uint8_t *out, uint64_t preroll)
{
	size_t size = 44, typeCount = 0;
	uint16_t *types[256];
	uint16_t typeIndex[editor->scriptCount + 1];
	for (size_t i = 0; i < editor->scriptCount; i++) {
		size_t t = 0;
		while (t < typeCount && memcmp(types[t], editor->scripts[i].type, wlen(types[t]) * 2) != 0) t++;
		if (t == typeCount) {
			if (typeCount == 256) return 0;
			types[typeCount++] = editor->scripts[i].type;
			size += 2 + wlen(editor->scripts[i].type) * 2;
		}
		typeIndex[i] = (uint16_t)t;
		size += 8 + wlen(editor->scripts[i].name) * 2;
	}
	if (out) {
		uint8_t *p = out + 44;
		memcpy(out, ASF_Script_Command_Object, 16);
		wr64(out + 16, size);
		memcpy(out + 24, ASF_Reserved_3, 16);
		wr16(out + 40, (uint16_t)editor->scriptCount);
		wr16(out + 42, (uint16_t)typeCount);
		for (size_t t = 0; t < typeCount; t++) {
			size_t n = wlen(types[t]);
			wr16(p, (uint16_t)n);
			memcpy(p + 2, types[t], n * 2);
			p += 2 + n * 2;
		}
		for (size_t i = 0; i < editor->scriptCount; i++) {
			size_t n = wlen(editor->scripts[i].name);
			wr32(p, (uint32_t)((editor->scripts[i].time + preroll) / 10000));
			wr16(p + 4, typeIndex[i]);
			wr16(p + 6, (uint16_t)n);
			memcpy(p + 8, editor->scripts[i].name, n * 2);
			p += 8 + n * 2;
		}
	}
	return size;
}

/* IWMMetadataEditor.Flush: appends the Marker and Script Command objects to the header and
   updates the header's size and object count and the File Properties file size. */
static HRESULT editorFlush(void *self, void *result)
{
	Editor *editor = self;
	uint8_t *data, *fp;
	size_t markerSize, scriptSize, added;
	long fileSize;
	uint64_t preroll;
	FILE *file;
	(void)result;
	if (!editor->header) return NS_E_FILE_OPEN;
	if (editor->markerCount == 0 && editor->scriptCount == 0) return S_OK;
	fp = editor->header + editor->filePropertiesOffset;
	preroll = rd64(fp + 80) * 10000;
	markerSize = editor->markerCount ? markerObject(editor, NULL, preroll) : 0;
	scriptSize = editor->scriptCount ? scriptObject(editor, NULL, preroll) : 0;
	if (editor->scriptCount && scriptSize == 0) return E_OUTOFMEMORY;
	added = markerSize + scriptSize;
	if (!(file = fopen(editor->path, "rb"))) return NS_E_FILE_OPEN;
	fseek(file, 0, SEEK_END);
	fileSize = ftell(file);
	if (fileSize < (long)editor->headerSize || !(data = malloc(fileSize + added))) {
		fclose(file);
		return E_OUTOFMEMORY;
	}
	fseek(file, (long)editor->headerSize, SEEK_SET);
	if (fread(data + editor->headerSize + added, 1, fileSize - editor->headerSize, file) != fileSize - editor->headerSize) {
		fclose(file);
		free(data);
		return NS_E_FILE_OPEN;
	}
	fclose(file);
	memcpy(data, editor->header, editor->headerSize);
	if (markerSize) markerObject(editor, data + editor->headerSize, preroll);
	if (scriptSize) scriptObject(editor, data + editor->headerSize + markerSize, preroll);
	wr64(data + 16, editor->headerSize + added);
	wr32(data + 24, rd32(data + 24) + (markerSize ? 1 : 0) + (scriptSize ? 1 : 0));
	wr64(data + editor->filePropertiesOffset + 40, rd64(fp + 40) + added);
	if (!(file = fopen(editor->path, "wb"))) {
		free(data);
		return NS_E_FILE_OPEN;
	}
	size_t written = fwrite(data, 1, fileSize + added, file);
	fclose(file);
	free(data);
	if (written != fileSize + added) return NS_E_FILE_OPEN;
	clearEntries(&editor->markers, &editor->markerCount);
	clearEntries(&editor->scripts, &editor->scriptCount);
	free(editor->header);
	editor->header = NULL;
	editor->filePropertiesOffset = editor->contentDescriptionOffset = 0;
	return readHeader(editor);
}

/* IWMHeaderInfo3.GetAttributeByName for Duration, Bitrate, Seekable and Author: a null value
   asks only for the length. */
static HRESULT headerGetAttributeByName(void *self, uint16_t *stream, const uint16_t *name, int32_t *type, uint8_t *value, uint16_t *length, void *result)
{
	Editor *editor = fromHeader(self);
	uint8_t buffer[8];
	const uint8_t *source = buffer;
	uint16_t needed;
	(void)stream;
	(void)result;
	if (!editor->header) return NS_E_FILE_OPEN;
	const uint8_t *fp = editor->header + editor->filePropertiesOffset;
	if (wequals(name, "Duration")) {
		*type = TYPE_QWORD;
		needed = 8;
		wr64(buffer, rd64(fp + 64) - rd64(fp + 80) * 10000);
	} else if (wequals(name, "Bitrate")) {
		*type = TYPE_DWORD;
		needed = 4;
		wr32(buffer, rd32(fp + 100));
	} else if (wequals(name, "Seekable")) {
		*type = TYPE_BOOL;
		needed = 4;
		wr32(buffer, rd32(fp + 88) & 2 ? 1 : 0);
	} else if (wequals(name, "Author")) {
		*type = TYPE_STRING;
		needed = 0;
		if (editor->contentDescriptionOffset) {
			const uint8_t *cd = editor->header + editor->contentDescriptionOffset;
			needed = rd16(cd + 26);
			source = cd + 34 + rd16(cd + 24);
			if (34u + rd16(cd + 24) + needed > rd64(cd + 16)) return NS_E_INVALID_FORMAT;
		}
	} else {
		return ASF_E_NOTFOUND;
	}
	if (value) {
		if (*length < needed) {
			*length = needed;
			return E_BUFFERTOOSMALL;
		}
		memcpy(value, source, needed);
	}
	*length = needed;
	return S_OK;
}

static HRESULT addEntry(Entry **entries, size_t *count, const uint16_t *type, const uint16_t *name, uint64_t time)
{
	Entry *grown = realloc(*entries, (*count + 1) * sizeof(Entry));
	if (!grown) return E_OUTOFMEMORY;
	*entries = grown;
	grown[*count].type = type ? wdup(type) : NULL;
	grown[*count].name = wdup(name);
	grown[*count].time = time;
	(*count)++;
	return S_OK;
}

static HRESULT headerAddMarker(void *self, const uint16_t *name, uint64_t time, void *result)
{
	Editor *editor = fromHeader(self);
	(void)result;
	return addEntry(&editor->markers, &editor->markerCount, NULL, name, time);
}

static HRESULT headerAddScript(void *self, const uint16_t *type, const uint16_t *command, uint64_t time, void *result)
{
	Editor *editor = fromHeader(self);
	(void)result;
	return addEntry(&editor->scripts, &editor->scriptCount, type, command, time);
}

static void *editorVtbl[] = {
	(void *)editorQueryInterface, (void *)editorAddRef, (void *)editorRelease,
	(void *)editorOpen, (void *)editorClose, (void *)editorFlush,
};

/* IWMHeaderInfo, IWMHeaderInfo2 and IWMHeaderInfo3 in declaration order. */
static void *headerVtbl[] = {
	(void *)headerQueryInterface, (void *)headerAddRef, (void *)headerRelease,
	(void *)notImplemented,            /* GetAttributeCount */
	(void *)notImplemented,            /* GetAttributeByIndex */
	(void *)headerGetAttributeByName,
	(void *)notImplemented,            /* SetAttribute */
	(void *)notImplemented,            /* GetMarkerCount */
	(void *)notImplemented,            /* GetMarker */
	(void *)headerAddMarker,
	(void *)notImplemented,            /* RemoveMarker */
	(void *)notImplemented,            /* GetScriptCount */
	(void *)notImplemented,            /* GetScript */
	(void *)headerAddScript,
	(void *)notImplemented,            /* RemoveScript */
	(void *)notImplemented,            /* GetCodecInfoCount */
	(void *)notImplemented,            /* GetCodecInfo */
	(void *)notImplemented,            /* GetAttributeCountEx */
	(void *)notImplemented,            /* GetAttributeIndices */
	(void *)notImplemented,            /* GetAttributeByIndexEx */
	(void *)notImplemented,            /* ModifyAttribute */
	(void *)notImplemented,            /* AddAttribute */
	(void *)notImplemented,            /* DeleteAttribute */
	(void *)notImplemented,            /* AddCodecInfo */
};

HRESULT WMCreateEditor(void **editorOut)
{
	Editor *editor = calloc(1, sizeof(Editor));
	if (!editor) return E_OUTOFMEMORY;
	editor->editorVtbl = editorVtbl;
	editor->headerVtbl = headerVtbl;
	editor->refs = 1;
	*editorOut = &editor->editorVtbl;
	return S_OK;
}
