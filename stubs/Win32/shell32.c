/* Stand-in for shell32.dll's IsUserAnAdmin, built with gcc as "shell32.dll" into the program's folder:
 * the user counts as an administrator when the process runs as root. */
#include <unistd.h>

int IsUserAnAdmin(void) { return geteuid() == 0; }
