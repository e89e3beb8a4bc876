/*
 * Stand-in for the Windows kernel32 profile calls that CalveRio.Utils.Ini makes, for Mono
 * off Windows: GetPrivateProfileString and WritePrivateProfileString on a plain ini file.
 * The build compiles it into libkernel32.so beside each assembly. Strings arrive as UTF-8;
 * section and key names are matched without regard to case.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *load(const char *path)
{
    FILE *f = fopen(path, "rb");
    long len = 0;
    char *buf;
    if (f)
    {
        fseek(f, 0, SEEK_END);
        len = ftell(f);
        fseek(f, 0, SEEK_SET);
    }
    buf = calloc(1, len + 1);
    if (f)
    {
        buf[fread(buf, 1, len, f)] = 0;
        fclose(f);
    }
    return buf;
}

static const char *trim(const char *s, const char *e, size_t *n)
{
    while (s < e && isspace((unsigned char)*s))
        s++;
    while (e > s && isspace((unsigned char)e[-1]))
        e--;
    *n = e - s;
    return s;
}

static int same(const char *s, size_t n, const char *name)
{
    return name && strlen(name) == n && strncasecmp(s, name, n) == 0;
}

/* Tells whether the line [ls, le) heads a section (1 = our section, 0 = another one, -1 = not a
 * header) and, where it sets key, where its value starts. */
static int line_kind(const char *ls, const char *le, const char *section, const char *key,
                     const char **value, size_t *vn)
{
    size_t n, sn, kn;
    const char *t = trim(ls, le, &n), *close, *eq, *k;
    *value = NULL;
    if (n && *t == '[' && (close = memchr(t, ']', n)) != NULL)
    {
        const char *s = trim(t + 1, close, &sn);
        return same(s, sn, section);
    }
    if ((eq = memchr(t, '=', n)) != NULL)
    {
        k = trim(t, eq, &kn);
        if (same(k, kn, key))
            *value = trim(eq + 1, t + n, vn);
    }
    return -1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    char *buf = load(path), *ls = buf, *le;
    const char *value = def ? def : "", *v;
    size_t vn = strlen(value), n;
    int in = 0, kind;
    for (; *ls; ls = *le ? le + 1 : le)
    {
        le = ls + strcspn(ls, "\n");
        kind = line_kind(ls, le, section, key, &v, &n);
        if (kind >= 0)
            in = kind;
        else if (in && v)
        {
            value = v;
            vn = n;
            break;
        }
    }
    if (size <= 0)
        vn = 0;
    else
    {
        if (vn > (size_t)size - 1)
            vn = size - 1;
        memcpy(ret, value, vn);
        ret[vn] = 0;
    }
    free(buf);
    return (int)vn;
}

/* Sets key to val in section, adding what is missing; a null key removes the whole section. */
int WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char *buf = load(path), *ls = buf, *le;
    const char *v;
    size_t n;
    int in = 0, done = 0, drop = !key, kind;
    FILE *f = fopen(path, "wb");
    if (!f)
    {
        free(buf);
        return 0;
    }
    for (; *ls; ls = *le ? le + 1 : le)
    {
        le = ls + strcspn(ls, "\n");
        kind = line_kind(ls, le, section, key, &v, &n);
        if (kind >= 0)
        {
            if (in && !done && !drop)
                done = fprintf(f, "%s=%s\n", key, val ? val : "");
            in = kind;
        }
        else if (in && v && !drop)
        {
            if (!done)
                done = fprintf(f, "%s=%s\n", key, val ? val : "");
            continue;
        }
        if (!(in && drop))
            fprintf(f, "%.*s\n", (int)(le - ls), ls);
    }
    if (!done && !drop)
    {
        if (!in)
            fprintf(f, "[%s]\n", section);
        fprintf(f, "%s=%s\n", key, val ? val : "");
    }
    fclose(f);
    free(buf);
    return 1;
}
