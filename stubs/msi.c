/*
 * Stand-in for msi.dll, the Windows Installer library, which this machine lacks. It holds only
 * the calls that the real WiX DTF assembly (Microsoft.Deployment.WindowsInstaller.dll) makes for
 * session[...] and session.Log in the custom actions. Property values come from the environment,
 * as msiexec takes PROPERTY=value; logged messages go to standard output. Strings are UTF-16.
 * Built with gcc as libmsi.so beside the DTF assembly, where Mono finds it for "msi.dll".
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234

#define MAX_RECORDS 64

typedef struct
{
    int used;
    unsigned int count;
    char **fields; /* UTF-8, fields 0..count */
} record_t;

static record_t records[MAX_RECORDS];

/* Record handles are the table index plus this base, so they never collide with a session's. */
#define RECORD_BASE 0x1000

static record_t *get_record(int32_t h)
{
    int i = h - RECORD_BASE;
    if (i < 0 || i >= MAX_RECORDS || !records[i].used)
        return NULL;
    return &records[i];
}

static char *utf16_to_utf8(const uint16_t *s)
{
    size_t n = 0, i, o = 0;
    char *out;
    while (s[n])
        n++;
    out = malloc(n * 3 + 1);
    for (i = 0; i < n; i++)
    {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80)
            out[o++] = (char)c;
        else if (c < 0x800)
        {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            out[o++] = (char)(0xF0 | (c >> 18));
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

/* Decodes UTF-8 into out (when given); returns the length in UTF-16 units. */
static size_t utf8_to_utf16(const char *s, uint16_t *out)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p)
    {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && (*p & 0xC0) == 0x80)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000)
        {
            if (out)
            {
                out[n] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
                out[n + 1] = (uint16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
            }
            n += 2;
        }
        else
        {
            if (out)
                out[n] = (uint16_t)c;
            n++;
        }
    }
    return n;
}

/* No mode (scheduled, rollback, commit, ...) is set: the action runs immediately. */
int MsiGetMode(int32_t hInstall, uint32_t iRunMode)
{
    return 0;
}

uint32_t MsiGetProperty(int32_t hInstall, const uint16_t *szName, uint16_t *szValueBuf, uint32_t *pcchValueBuf)
{
    char *name;
    const char *value;
    size_t len;
    uint16_t *wide;

    if (!szName || !pcchValueBuf)
        return ERROR_INVALID_PARAMETER;

    name = utf16_to_utf8(szName);
    value = getenv(name);
    free(name);
    if (!value)
        value = "";

    len = utf8_to_utf16(value, NULL);
    wide = malloc((len + 1) * sizeof(uint16_t));
    utf8_to_utf16(value, wide);
    wide[len] = 0;

    if (!szValueBuf || *pcchValueBuf <= len)
    {
        if (szValueBuf && *pcchValueBuf > 0)
        {
            memcpy(szValueBuf, wide, (*pcchValueBuf - 1) * sizeof(uint16_t));
            szValueBuf[*pcchValueBuf - 1] = 0;
        }
        *pcchValueBuf = (uint32_t)len;
        free(wide);
        return szValueBuf ? ERROR_MORE_DATA : ERROR_SUCCESS;
    }

    memcpy(szValueBuf, wide, (len + 1) * sizeof(uint16_t));
    *pcchValueBuf = (uint32_t)len;
    free(wide);
    return ERROR_SUCCESS;
}

int32_t MsiCreateRecord(uint32_t cParams)
{
    int i;
    for (i = 0; i < MAX_RECORDS; i++)
    {
        if (!records[i].used)
        {
            records[i].used = 1;
            records[i].count = cParams;
            records[i].fields = calloc(cParams + 1, sizeof(char *));
            return RECORD_BASE + i;
        }
    }
    return 0;
}

uint32_t MsiRecordGetFieldCount(int32_t hRecord)
{
    record_t *r = get_record(hRecord);
    return r ? r->count : (uint32_t)-1;
}

uint32_t MsiRecordSetString(int32_t hRecord, uint32_t iField, const uint16_t *szValue)
{
    record_t *r = get_record(hRecord);
    if (!r)
        return ERROR_INVALID_HANDLE;
    if (iField > r->count)
        return ERROR_INVALID_PARAMETER;
    free(r->fields[iField]);
    r->fields[iField] = szValue ? utf16_to_utf8(szValue) : NULL;
    return ERROR_SUCCESS;
}

/* Writes the record's text (field 0) to standard output; returns 1 (IDOK), as msiexec does. */
int MsiProcessMessage(int32_t hInstall, uint32_t eMessageType, int32_t hRecord)
{
    record_t *r = get_record(hRecord);
    if (!r)
        return 0;
    printf("MSI (0x%08X): %s\n", eMessageType, r->fields[0] ? r->fields[0] : "");
    fflush(stdout);
    return 1;
}

uint32_t MsiCloseHandle(int32_t hAny)
{
    record_t *r = get_record(hAny);
    unsigned int i;
    if (r)
    {
        for (i = 0; i <= r->count; i++)
            free(r->fields[i]);
        free(r->fields);
        memset(r, 0, sizeof(*r));
    }
    return ERROR_SUCCESS;
}
