/* Stand-in for the Windows Installer calls the synchronizer makes (MsiGetProductCode, MsiGetComponentPath),
 * built with gcc as "msi.dll" into the program's folder. Installed components are read from the settings
 * file msi-components.txt beside this library, one per line: "{component} {product} path-of-key-file". */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define INSTALLSTATE_UNKNOWN -1
#define INSTALLSTATE_LOCAL 3

static void narrow(const uint16_t *s, char *out, size_t size)
{
    size_t i = 0;
    for (; s[i] && i + 1 < size; i++) out[i] = (char)s[i];
    out[i] = 0;
}

static void widen(const char *s, uint16_t *out, size_t size)
{
    size_t i = 0;
    for (; s[i] && i + 1 < size; i++) out[i] = (unsigned char)s[i];
    out[i] = 0;
}

/* Finds the line whose first (column 0) or second (column 1) field equals key; fills product and path. */
static int find(int column, const char *key, char *product, char *path)
{
    Dl_info info;
    char file[4096], line[4096], component[256];
    if (!dladdr((void *)find, &info)) return 0;
    snprintf(file, sizeof file, "%s", info.dli_fname);
    snprintf(line, sizeof line, "%s/msi-components.txt", dirname(file));
    FILE *f = fopen(line, "r");
    if (!f) return 0;
    int found = 0;
    while (!found && fgets(line, sizeof line, f))
        if (sscanf(line, "%255s %255s %4095[^\n]", component, product, path) == 3)
            found = strcasecmp(column ? product : component, key) == 0;
    fclose(f);
    return found;
}

uint32_t MsiGetProductCode(const uint16_t *component, uint16_t *productBuf)
{
    char key[256], product[256], path[4096];
    narrow(component, key, sizeof key);
    if (!find(0, key, product, path)) return 1607; /* ERROR_UNKNOWN_COMPONENT */
    widen(product, productBuf, 39);
    return 0;
}

int MsiGetComponentPath(const uint16_t *product, const uint16_t *component, uint16_t *pathBuf, int64_t *size)
{
    char key[256], wanted[256], found[256], path[4096];
    narrow(component, key, sizeof key);
    narrow(product, wanted, sizeof wanted);
    if (!find(0, key, found, path) || strcasecmp(found, wanted) != 0) return INSTALLSTATE_UNKNOWN;
    widen(path, pathBuf, (size_t)*size);
    *size = (int64_t)strlen(path);
    return access(path, F_OK) == 0 ? INSTALLSTATE_LOCAL : INSTALLSTATE_UNKNOWN;
}
