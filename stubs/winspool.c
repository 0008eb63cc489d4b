/*
 * Stand-in for the Windows print spooler (winspool.drv), which these machines lack. It is built
 * as libwinspool.drv.so beside PrintingServices.dll, where Mono finds it for DllImport
 * ("winspool.drv"). It serves the printers of this machine listed in the plain text file that the
 * environment variable WINSPOOL_PRINTERS names, one printer a line (UTF-8):
 *
 *   name|driver (model)|networked (0 or 1)|duplex (0 or 1)|papers (id=name,id=name,...)
 *
 * Empty lines and lines starting with # are skipped; with no file there are no printers. It
 * exports only what PrintingServices calls, with the Windows 64-bit layouts: EnumPrintersW and
 * GetPrinterW at level 2 (the two-call size protocol; the enumeration flags are not told apart),
 * OpenPrinterW, ClosePrinter and DeviceCapabilitiesW (DC_PAPERS, DC_PAPERNAMES). A failure sets
 * errno to the Win32 error code, which Mono hands on as the last Win32 error.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
typedef uint32_t DWORD;

#define ERROR_INVALID_HANDLE 6
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_LEVEL 124
#define RPC_S_SERVER_UNAVAILABLE 1722
#define ERROR_INVALID_PRINTER_NAME 1801
#define PRINTER_ATTRIBUTE_NETWORK 0x10
#define PRINTER_ATTRIBUTE_LOCAL 0x40
#define DM_DUPLEX 0x1000
#define DMDUP_VERTICAL 2
#define DC_PAPERS 2
#define DC_PAPERNAMES 16
#define MAX_PAPERS 32
#define NAME_LENGTH 256

typedef struct {
    WCHAR dmDeviceName[32];
    uint16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    DWORD dmFields;
    int16_t dmOrientation, dmPaperSize, dmPaperLength, dmPaperWidth, dmScale, dmCopies,
        dmDefaultSource, dmPrintQuality, dmColor, dmDuplex;
    char rest[124];
} DEVMODEW;

typedef struct {
    WCHAR *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    DEVMODEW *pDevMode;
    WCHAR *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    DWORD Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2W;

_Static_assert(sizeof(DEVMODEW) == 220, "DEVMODEW is 220 bytes");

typedef struct {
    WCHAR name[NAME_LENGTH], driver[NAME_LENGTH];
    int network, duplex, npapers;
    WCHAR paperIds[MAX_PAPERS];
    WCHAR paperNames[MAX_PAPERS][64];
} printer;

static const WCHAR PORT[] = { 'L', 'P', 'T', '1', ':', 0 };

/* Decodes UTF-8 into at most max - 1 UTF-16 characters and a terminator; outside the BMP gives '?'. */
static void decode(const char *s, WCHAR *out, size_t max)
{
    size_t n = 0;
    while (*s && n + 1 < max) {
        unsigned c = (unsigned char)*s++;
        c &= c >= 0xF0 ? 0x07 : c >= 0xE0 ? 0x0F : c >= 0xC0 ? 0x1F : 0xFF;
        while ((*s & 0xC0) == 0x80)
            c = (c << 6) | (*s++ & 0x3F);
        out[n++] = c > 0xFFFF ? '?' : (WCHAR)c;
    }
    out[n] = 0;
}

static size_t length(const WCHAR *s)
{
    size_t n = 0;
    while (s[n])
        n++;
    return n;
}

static int same(const WCHAR *a, const WCHAR *b)
{
    while (*a && *a == *b)
        a++, b++;
    return *a == *b;
}

/* Reads the printers file into a new array, and gives the count. */
static int load(printer **list)
{
    const char *path = getenv("WINSPOOL_PRINTERS");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[4096];
    int n = 0;

    *list = NULL;
    if (!f)
        return 0;
    while (fgets(line, sizeof line, f)) {
        char *field[5] = { "", "", "0", "0", "" }, *s = line, *t;
        printer *p;
        line[strcspn(line, "\r\n")] = 0;
        if (!line[0] || line[0] == '#')
            continue;
        for (int i = 0; i < 5 && s; i++) {
            field[i] = s;
            if ((s = strchr(s, '|')))
                *s++ = 0;
        }
        *list = realloc(*list, (n + 1) * sizeof **list);
        p = memset(&(*list)[n++], 0, sizeof **list);
        decode(field[0], p->name, NAME_LENGTH);
        decode(field[1], p->driver, NAME_LENGTH);
        p->network = atoi(field[2]);
        p->duplex = atoi(field[3]);
        for (t = strtok(field[4], ","); t && p->npapers < MAX_PAPERS; t = strtok(NULL, ",")) {
            WCHAR name[65] = { 0 };
            if (!(s = strchr(t, '=')))
                continue;
            decode(s + 1, name, 65);
            p->paperIds[p->npapers] = (WCHAR)atoi(t);
            memcpy(p->paperNames[p->npapers++], name, 64 * sizeof(WCHAR));
        }
    }
    fclose(f);
    return n;
}

/* Finds a printer by name in a new copy that the caller frees, or sets the error. */
static printer *find(const WCHAR *name)
{
    printer *list, *found = NULL;
    int n = load(&list);

    for (int i = 0; name && i < n && !found; i++)
        if (same(list[i].name, name))
            found = memcpy(malloc(sizeof *found), &list[i], sizeof *found);
    free(list);
    if (!found)
        errno = ERROR_INVALID_PRINTER_NAME;
    return found;
}

/* What a printer's level-2 information needs beyond its PRINTER_INFO_2W. */
static size_t extra(const printer *p)
{
    return sizeof(DEVMODEW) + (length(p->name) + length(p->driver) + 2) * sizeof(WCHAR) + sizeof PORT;
}

static WCHAR *copy(const WCHAR *s, char **tail)
{
    WCHAR *to = memcpy(*tail, s, (length(s) + 1) * sizeof(WCHAR));
    *tail += (length(s) + 1) * sizeof(WCHAR);
    return to;
}

/* Fills one PRINTER_INFO_2W, placing its device mode and strings at *tail, which moves on. */
static void fill(const printer *p, PRINTER_INFO_2W *info, char **tail)
{
    DEVMODEW *dm = memset(*tail, 0, sizeof(DEVMODEW));

    *tail += sizeof(DEVMODEW);
    memset(info, 0, sizeof *info);
    memcpy(dm->dmDeviceName, p->name, (length(p->name) < 31 ? length(p->name) : 31) * sizeof(WCHAR));
    dm->dmSpecVersion = 0x401;
    dm->dmSize = sizeof(DEVMODEW);
    if (p->duplex) {
        dm->dmFields = DM_DUPLEX;
        dm->dmDuplex = DMDUP_VERTICAL;
    }
    info->pDevMode = dm;
    info->pPrinterName = copy(p->name, tail);
    info->pDriverName = copy(p->driver, tail);
    info->pPortName = copy(PORT, tail);
    info->Attributes = p->network ? PRINTER_ATTRIBUTE_NETWORK : PRINTER_ATTRIBUTE_LOCAL;
}

int EnumPrintersW(DWORD Flags, WCHAR *Name, DWORD Level, char *pPrinterEnum, DWORD cbBuf,
                  DWORD *pcbNeeded, DWORD *pcReturned)
{
    printer *list;
    size_t needed;
    char *tail;
    int n;

    (void)Flags;
    *pcReturned = 0;
    if (Level != 2) {
        errno = ERROR_INVALID_LEVEL;
        return 0;
    }
    /* Only this machine's printers are known. */
    if (Name && Name[0]) {
        errno = RPC_S_SERVER_UNAVAILABLE;
        return 0;
    }
    n = load(&list);
    needed = n * sizeof(PRINTER_INFO_2W);
    for (int i = 0; i < n; i++)
        needed += extra(&list[i]);
    *pcbNeeded = (DWORD)needed;
    if (cbBuf < needed) {
        free(list);
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    tail = pPrinterEnum + n * sizeof(PRINTER_INFO_2W);
    for (int i = 0; i < n; i++)
        fill(&list[i], (PRINTER_INFO_2W *)pPrinterEnum + i, &tail);
    *pcReturned = n;
    free(list);
    return 1;
}

int OpenPrinterW(WCHAR *pPrinterName, void **phPrinter, void *pDefault)
{
    (void)pDefault;
    *phPrinter = find(pPrinterName);
    return *phPrinter != NULL;
}

int ClosePrinter(void *hPrinter)
{
    if (!hPrinter) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    free(hPrinter);
    return 1;
}

int GetPrinterW(void *hPrinter, DWORD Level, char *pPrinter, DWORD cbBuf, DWORD *pcbNeeded)
{
    printer *p = hPrinter;
    char *tail = pPrinter + sizeof(PRINTER_INFO_2W);

    if (!p) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    if (Level != 2) {
        errno = ERROR_INVALID_LEVEL;
        return 0;
    }
    *pcbNeeded = (DWORD)(sizeof(PRINTER_INFO_2W) + extra(p));
    if (cbBuf < *pcbNeeded) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    fill(p, (PRINTER_INFO_2W *)pPrinter, &tail);
    return 1;
}

/* DC_PAPERS writes the paper ids, DC_PAPERNAMES their names in 64-character slots; both give the
 * count. Anything else, or an unknown printer, gives -1. */
int DeviceCapabilitiesW(WCHAR *pDevice, WCHAR *pPort, uint16_t fwCapability, WCHAR *pOutput,
                        DEVMODEW *pDevMode)
{
    printer *p = find(pDevice);
    int n = p ? p->npapers : -1;

    (void)pPort;
    (void)pDevMode;
    if (p && fwCapability != DC_PAPERS && fwCapability != DC_PAPERNAMES)
        n = -1;
    else if (p && pOutput && fwCapability == DC_PAPERS)
        memcpy(pOutput, p->paperIds, n * sizeof(WCHAR));
    else if (p && pOutput)
        memcpy(pOutput, p->paperNames, n * 64 * sizeof(WCHAR));
    free(p);
    return n;
}
