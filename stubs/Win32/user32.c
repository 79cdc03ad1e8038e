/* Stand-in for the Windows user32.dll calls the synchronizer makes (RegisterWindowMessage, PostMessage,
 * GetDesktopWindow), built with gcc as "user32.dll" into the program's folder, where Mono's DllImport finds it.
 * Message ids are unique per name within the process; there is no window station, so a broadcast reaches no
 * other process and PostMessage only reports success. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static uint16_t *names[0x3FFF];
static unsigned count;

static size_t len16(const uint16_t *s) { size_t n = 0; while (s[n]) n++; return n; }

uint32_t RegisterWindowMessage(const uint16_t *name)
{
    size_t n = len16(name);
    for (unsigned i = 0; i < count; i++)
        if (len16(names[i]) == n && memcmp(names[i], name, n * 2) == 0)
            return 0xC000 + i;
    if (count == sizeof names / sizeof names[0])
        return 0;
    names[count] = malloc((n + 1) * 2);
    memcpy(names[count], name, (n + 1) * 2);
    return 0xC000 + count++;
}

int PostMessage(void *hwnd, uint32_t msg, void *wparam, void *lparam) { return 1; }

void *GetDesktopWindow(void) { return 0; }
