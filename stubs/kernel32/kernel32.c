/*
 * Stand-in for the two kernel32 profile functions that UtilityLayer.utilini calls through
 * DllImport("kernel32", CharSet = CharSet.Unicode), which exist only on Windows. Built by gcc into
 * libkernel32.so beside the binaries. Strings come in as UTF-16; the INI file is read and written
 * as UTF-8 text of [section] headers and key=value lines. Section and key names match without
 * regard to case, as on Windows.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar16;

static size_t wlen(const wchar16 *s) { size_t n = 0; while (s[n]) n++; return n; }

/* Converts between UTF-16 and UTF-8; the result is malloc'd and ends in a zero unit. */
static char *convert(const char *to, const char *from, const char *in, size_t inbytes, size_t unit)
{
    size_t outsize = inbytes * 2 + 4, outleft = outsize;
    char *out = calloc(1, outsize), *outp = out, *inp = (char *)in;
    iconv_t cd = iconv_open(to, from);
    iconv(cd, &inp, &inbytes, &outp, &outleft);
    iconv_close(cd);
    memset(outp, 0, unit);
    return out;
}

static char *to_utf8(const wchar16 *s) { return s ? convert("UTF-8", "UTF-16LE", (const char *)s, wlen(s) * 2, 1) : NULL; }

static char *trim(char *s)
{
    char *e;
    while (*s == ' ' || *s == '\t') s++;
    e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r' || e[-1] == '\n')) *--e = 0;
    return s;
}

/* The file's lines, without line ends; *count is how many. */
static char **read_lines(const char *path, int *count)
{
    char **lines = NULL, buf[4096];
    FILE *f = fopen(path, "r");
    *count = 0;
    if (!f) return NULL;
    while (fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        lines = realloc(lines, sizeof(char *) * (*count + 1));
        lines[(*count)++] = strdup(buf);
    }
    fclose(f);
    return lines;
}

/* Section name of a "[name]" line, or NULL; the line is changed in place. */
static char *section_of(char *line)
{
    char *s = trim(line), *e;
    if (*s != '[' || !(e = strchr(s, ']'))) return NULL;
    *e = 0;
    return trim(s + 1);
}

/* Whether the line is "key=..." for this key; *value then points at the value. */
static int key_of(const char *line, const char *key, char **value)
{
    char *copy = strdup(line), *eq = strchr(copy, '=');
    int match = 0;
    if (eq) {
        *eq = 0;
        match = strcasecmp(trim(copy), key) == 0;
        if (match && value) *value = strdup(trim(eq + 1));
    }
    free(copy);
    return match;
}

/* Finds the section's header line and its last line; returns the header index or -1. */
static int find_section(char **lines, int count, const char *section, int *end)
{
    int i, start = -1;
    for (i = 0; i < count; i++) {
        char *copy = strdup(lines[i]), *name = section_of(copy);
        if (name && start >= 0) { free(copy); break; }
        if (name && strcasecmp(name, section) == 0) start = i;
        free(copy);
    }
    *end = i - 1;
    while (start >= 0 && *end > start && *trim(lines[*end]) == 0) (*end)--;
    return start;
}

int GetPrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *def, wchar16 *ret, int size, const wchar16 *file)
{
    char *path = to_utf8(file), *sec = to_utf8(section), *k = to_utf8(key), *value = NULL, *out;
    int count = 0, end, i, n = 0;
    char **lines = read_lines(path, &count);
    int start = sec && k ? find_section(lines, count, sec, &end) : -1;
    for (i = start + 1; start >= 0 && i <= end && !value; i++)
        key_of(lines[i], k, &value);
    if (!value) value = def ? to_utf8(def) : strdup("");
    out = convert("UTF-16LE", "UTF-8", value, strlen(value), 2);
    while (n < size - 1 && ((wchar16 *)out)[n]) { ret[n] = ((wchar16 *)out)[n]; n++; }
    if (size > 0) ret[n] = 0;
    for (i = 0; i < count; i++) free(lines[i]);
    free(lines); free(out); free(value); free(path); free(sec); free(k);
    return n;
}

/* Sets key=value in the section, adding either when missing; a null value removes the key. */
int64_t WritePrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *val, const wchar16 *file)
{
    char *path = to_utf8(file), *sec = to_utf8(section), *k = to_utf8(key), *v = to_utf8(val);
    int count = 0, end, i, at = -1;
    char **lines = read_lines(path, &count);
    int start = sec && k ? find_section(lines, count, sec, &end) : -1;
    FILE *f = sec && k ? fopen(path, "w") : NULL;
    for (i = start + 1; start >= 0 && i <= end && at < 0; i++)
        if (key_of(lines[i], k, NULL)) at = i;
    for (i = 0; f && i < count; i++) {
        if (i == at) { if (v) fprintf(f, "%s=%s\n", k, v); continue; }
        fprintf(f, "%s\n", lines[i]);
        if (i == end && start >= 0 && at < 0 && v) fprintf(f, "%s=%s\n", k, v);
    }
    if (f && start < 0 && v) fprintf(f, "[%s]\n%s=%s\n", sec, k, v);
    if (f) fclose(f);
    for (i = 0; i < count; i++) free(lines[i]);
    free(lines); free(path); free(sec); free(k); free(v);
    return f != NULL;
}
