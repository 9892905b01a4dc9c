/* Stand-in for the two INI functions of Windows' kernel32 that commun/IniFile.cs imports:
 * a plain INI reader and writer on the given file ([section] lines, key=value lines). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *unix_path(const char *p)
{
	char *s = strdup(p), *c;
	for (c = s; *c; c++) if (*c == '\\') *c = '/';
	return s;
}

static char *trim(char *s)
{
	char *e;
	while (*s == ' ' || *s == '\t') s++;
	e = s + strlen(s);
	while (e > s && (e[-1] == '\n' || e[-1] == '\r' || e[-1] == ' ' || e[-1] == '\t')) *--e = 0;
	return s;
}

/* Returns 1 when line is "[section]" for the given section name. */
static int is_section(char *line, const char *section)
{
	char *l = trim(line), *end;
	if (*l != '[' || !(end = strchr(l, ']'))) return 0;
	*end = 0;
	return strcasecmp(trim(l + 1), section) == 0;
}

/* Returns the value when line is "key=value" for the given key. */
static char *key_value(char *line, const char *key)
{
	char *eq = strchr(line, '=');
	if (!eq) return NULL;
	*eq = 0;
	return strcasecmp(trim(line), key) == 0 ? trim(eq + 1) : NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
	char *ret, int size, const char *file)
{
	char line[4096], copy[4096], *path = unix_path(file), *val;
	const char *found = def ? def : "";
	int in = 0;
	FILE *f = fopen(path, "r");
	free(path);
	if (f) {
		while (fgets(line, sizeof line, f)) {
			strcpy(copy, line);
			if (strchr(trim(copy), '[') == copy) { in = is_section(line, section); continue; }
			if (in && (val = key_value(line, key))) { strcpy(copy, val); found = copy; break; }
		}
		fclose(f);
	}
	if (size <= 0) return 0;
	strncpy(ret, found, size - 1);
	ret[size - 1] = 0;
	return (int)strlen(ret);
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *file)
{
	char line[4096], copy[4096], *path = unix_path(file), *out = NULL;
	size_t outlen = 0;
	int in = 0, done = 0;
	FILE *f = fopen(path, "r"), *mem = open_memstream(&out, &outlen);
	if (f) {
		while (fgets(line, sizeof line, f)) {
			strcpy(copy, line);
			if (strchr(trim(copy), '[') == copy) {
				if (in && !done) { fprintf(mem, "%s=%s\n", key, val); done = 1; }
				strcpy(copy, line);
				in = is_section(copy, section);
			} else if (in && !done) {
				strcpy(copy, line);
				if (key_value(copy, key)) { fprintf(mem, "%s=%s\n", key, val); done = 1; continue; }
			}
			fputs(line, mem);
			if (line[strlen(line) - 1] != '\n') fputc('\n', mem);
		}
		fclose(f);
	}
	if (!done) {
		if (!in) fprintf(mem, "[%s]\n", section);
		fprintf(mem, "%s=%s\n", key, val);
	}
	fclose(mem);
	f = fopen(path, "w");
	free(path);
	if (f) { fwrite(out, 1, outlen, f); fclose(f); }
	free(out);
	return f != NULL;
}
