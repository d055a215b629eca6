/*
 * Stand-in for the one kernel32 function the library calls, GetShortPathName, for Linux where Windows'
 * kernel32.dll does not exist. It answers as kernel32 does on a volume where 8.3 short names are turned
 * off, as this machine's file systems have none: the short path of an existing path is the path itself.
 * stubs/kernel32.targets builds it as libkernel32.dll.so, a name .NET tries for DllImport("kernel32.dll").
 */
#include <iconv.h>
#include <sys/stat.h>
#include <uchar.h>

int GetShortPathName(const char16_t *path, char16_t *shortPath, int shortPathLength)
{
    size_t length = 0;
    while (path[length] != 0)
        length++;

    /* The path comes as UTF-16; the file system is asked in UTF-8. */
    char utf8[4096];
    char *in = (char *)path;
    char *out = utf8;
    size_t inLeft = length * sizeof(char16_t);
    size_t outLeft = sizeof(utf8) - 1;
    iconv_t converter = iconv_open("UTF-8", "UTF-16LE");
    size_t converted = iconv(converter, &in, &inLeft, &out, &outLeft);
    iconv_close(converter);
    *out = 0;

    struct stat status;
    if (converted == (size_t)-1 || stat(utf8, &status) != 0)
        return 0;

    if ((int)length >= shortPathLength)
        return (int)length + 1;

    for (size_t i = 0; i <= length; i++)
        shortPath[i] = path[i];

    return (int)length;
}
