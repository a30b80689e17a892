/* Stand-in for the Windows print spooler (winspool.drv) on this machine: not the real spooler.
 * Mono loads it as libwinspool.drv.so beside the executable. Each raw job written to a printer is
 * appended to the file <folder>/<printer name>, where <folder> is $WINSPOOL_DIR or ./printers. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef struct { char path[4096]; FILE *job; } printer;

int OpenPrinterA(const char *name, printer **handle, void *defaults)
{
    const char *dir = getenv("WINSPOOL_DIR");
    if (!name || !*name || strchr(name, '/')) return 0;
    if (!dir || !*dir) dir = "printers";
    mkdir(dir, 0777);
    *handle = calloc(1, sizeof(printer));
    snprintf((*handle)->path, sizeof((*handle)->path), "%s/%s", dir, name);
    return 1;
}

int StartDocPrinterA(printer *p, int level, void *docinfo)
{
    p->job = fopen(p->path, "ab");
    return p->job != NULL;
}

int StartPagePrinter(printer *p) { return p->job != NULL; }
int EndPagePrinter(printer *p) { return p->job != NULL; }

int WritePrinter(printer *p, const void *bytes, int count, int *written)
{
    *written = p->job ? (int)fwrite(bytes, 1, count, p->job) : 0;
    return *written == count;
}

int EndDocPrinter(printer *p)
{
    int ok = p->job && fclose(p->job) == 0;
    p->job = NULL;
    return ok;
}

int ClosePrinter(printer *p)
{
    if (p->job) fclose(p->job);
    free(p);
    return 1;
}
