/*
 * Stand-in for shell32.dll's ShellExecute, which this machine lacks. There is no browser here, so
 * it opens nothing: it records each request as "<operation> <file>" on a line of the file named
 * by SHELLEXECUTE_LOG, or on standard output when that is unset. Like the shell, it fails with
 * 2 (file not found) for a name it cannot open, an empty one; success is a value above 32.
 * Built with gcc as libshell32.so beside the assemblies, where Mono finds it for "shell32.dll".
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

#define SE_ERR_FNF 2

intptr_t ShellExecute(void *hwnd, const char *lpOperation, const char *lpFile, const char *lpParameters,
                      const char *lpDirectory, int nShowCmd)
{
    const char *path = getenv("SHELLEXECUTE_LOG");
    FILE *f;

    if (!lpFile || !*lpFile)
        return SE_ERR_FNF;

    f = path ? fopen(path, "a") : stdout;
    if (!f)
        return SE_ERR_FNF;
    fprintf(f, "%s %s\n", lpOperation ? lpOperation : "open", lpFile);
    if (path)
        fclose(f);
    else
        fflush(f);
    return 42;
}
