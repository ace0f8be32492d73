/* Stand-in for the Windows kernel32 profile (.ini) calls GetPrivateProfileString and
 * WritePrivateProfileString, as Norberio.Common.File.IniFile imports them from "kernel32".
 * Built as libkernel32.so, which Mono loads for [DllImport("kernel32")]. Mono passes the
 * strings (CharSet.Ansi) as UTF-8 char*. Section and key names match without regard to case;
 * values are trimmed and one pair of surrounding quotes is dropped, as Windows does.
 * A write reads the whole file and writes it back. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Splits one line, in place: 1 for "[name]", 2 for "name=value", 0 for anything else. */
static int parse(char *ln, char **name, char **value)
{
    char *s = trim(ln), *e;
    if (*s == '[' && (e = strchr(s, ']'))) { *e = 0; *name = trim(s + 1); return 1; }
    if (*s == ';' || !(e = strchr(s, '='))) return 0;
    *e = 0; *name = trim(s); *value = trim(e + 1);
    return 2;
}

/* Whole file as a string; an absent file reads as empty. */
static char *load(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n = 0;
    char *t;
    if (f && fseek(f, 0, SEEK_END) == 0) n = ftell(f);
    t = calloc(1, n + 1);
    if (f) { rewind(f); n = fread(t, 1, n, f); t[n] = 0; fclose(f); }
    return t;
}

/* Length of the line starting at p, newline included. */
static size_t linelen(const char *p)
{
    const char *nl = strchr(p, '\n');
    return nl ? (size_t)(nl - p + 1) : strlen(p);
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    char *text = load(path), *p, *ln, *name, *value, *found = NULL;
    int in = 0, kind;
    size_t n;
    for (p = text; *p && !found; p += n) {
        n = linelen(p);
        ln = strndup(p, n);
        kind = parse(ln, &name, &value);
        if (kind == 1) in = strcasecmp(name, section) == 0;
        else if (kind == 2 && in && strcasecmp(name, key) == 0) {
            n = strlen(value);
            if (n >= 2 && (value[0] == '"' || value[0] == '\'') && value[n - 1] == value[0]) {
                value[n - 1] = 0;
                value++;
            }
            found = strdup(value);
        }
        free(ln);
    }
    if (!found) found = strdup(def ? def : "");
    n = 0;
    if (size > 0) {
        n = strlen(found);
        if (n > (size_t)size - 1) n = size - 1;
        memcpy(ret, found, n);
        ret[n] = 0;
    }
    free(found);
    free(text);
    return (int)n;
}

/* Sets key=val in section, creating file, section or key as needed; a NULL val removes the
 * key and a NULL key removes the whole section. Returns nonzero on success. */
long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *path)
{
    char *text = load(path), *p, *ln = NULL, *name, *value;
    int in = 0, seen = 0, done = (key == NULL || val == NULL), blanks = 0, kind;
    size_t n;
    FILE *f;
    char *out = NULL;
    size_t outlen = 0;
    FILE *m = open_memstream(&out, &outlen);
    for (p = text; *p; p += n) {
        n = linelen(p);
        free(ln);                                        /* the previous line's copy */
        ln = strndup(p, n);
        kind = parse(ln, &name, &value);
        if (kind == 1) {
            if (in && !done) { fprintf(m, "%s=%s\n", key, val); done = 1; }
            in = strcasecmp(name, section) == 0;
            seen |= in;
        }
        if (in && key == NULL) continue;                 /* dropping the section */
        if (in && kind == 0 && p[strspn(p, " \t\r")] == '\n') { blanks++; continue; }
        for (; blanks > 0; blanks--) fputs("\n", m);     /* blank lines stay after the keys */
        if (in && kind == 2 && strcasecmp(name, key) == 0) {
            if (!done) fprintf(m, "%s=%s\n", key, val);
            done = 1;
            continue;
        }
        fwrite(p, 1, n, m);
        if (p[n - 1] != '\n') fputs("\n", m);
    }
    if (!done && !seen) fprintf(m, "[%s]\n", section);
    if (!done) fprintf(m, "%s=%s\n", key, val);
    for (; blanks > 0; blanks--) fputs("\n", m);
    fclose(m);
    free(ln);
    f = fopen(path, "wb");
    if (f) { fwrite(out, 1, outlen, f); fclose(f); }
    free(out);
    free(text);
    return f != NULL;
}
