/*
 * Stand-in for Windows' kernel32.dll LoadLibrary, for Mono on Linux, which has no kernel32.
 * The service's ReportScheduler.VerifyReportDlls asks it whether each report library beside the service
 * can be found and loaded. As the Windows loader does for these files, a library is found when the file
 * exists and is a PE image (it starts with "MZ"); backslashes in the name are read as slashes.
 * It returns a non-null handle for a found library and NULL otherwise. Built by
 * AtcSystemService/AtcSystemServiceHost.csproj as libkernel32.so beside the service.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibrary(const char *fileName)
{
    static char handle;
    char path[4096], magic[2];
    size_t i, length = fileName ? strlen(fileName) : 0;
    FILE *file;

    if (length == 0 || length >= sizeof path)
        return NULL;
    for (i = 0; i <= length; i++)
        path[i] = fileName[i] == '\\' ? '/' : fileName[i];
    file = fopen(path, "rb");
    if (file == NULL)
        return NULL;
    i = fread(magic, 1, sizeof magic, file);
    fclose(file);
    return (i == 2 && magic[0] == 'M' && magic[1] == 'Z') ? &handle : NULL;
}
