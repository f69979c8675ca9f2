/*
 * Stand-in for the Windows print spooler (winspool.drv) and for the kernel32 calls the
 * installer makes beside it, so that the installer runs under Mono on Linux. It is not a
 * spooler: it prints nothing and loads no monitor or driver. It keeps the monitors, ports,
 * drivers and printers that the calls add as tab-separated lines of a plain text file,
 * $SPOOLER_DIR/spooler.txt, which every call reads again, so one run's install is what the
 * next run's uninstall finds. Built as libwinspool.drv.so, with libkernel32.dll.so and
 * libKERNEL32.dll.so as links to it.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_LEVEL 124
#define ERROR_ALREADY_EXISTS 183
#define ERROR_UNKNOWN_PORT 1796
#define ERROR_UNKNOWN_PRINTER_DRIVER 1797
#define ERROR_INVALID_PRINTER_NAME 1801
#define ERROR_PRINTER_ALREADY_EXISTS 1802
#define ERROR_UNKNOWN_PRINT_MONITOR 3000
#define ERROR_PRINTER_DRIVER_IN_USE 3001
#define ERROR_PRINT_MONITOR_ALREADY_INSTALLED 3006

typedef struct { char *pName, *pEnvironment, *pDLLName; } MONITOR_INFO_2A;
typedef struct {
	uint32_t cVersion;
	char *pName, *pEnvironment, *pDriverPath, *pDataFile, *pConfigFile, *pHelpFile, *pDependentFiles,
		*pMonitorName, *pDefaultDataType;
} DRIVER_INFO_3A;
typedef struct {
	char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation,
		*pDevMode, *pSepFile, *pPrintProcessor, *pDatatype, *pParameters, *pSecurityDescriptor;
	uint32_t Attributes;
} PRINTER_INFO_2A;

#define MAX_RECORDS 256
#define MAX_HANDLES 64
static char *records[MAX_RECORDS]; /* "kind\tname\tfield..." */
static int nRecords;
static char *handles[MAX_HANDLES]; /* "monitor\tname" or "printer\tname"; handle = index + 1 */
static uint32_t lastError;

static int fail(uint32_t code)
{
	lastError = code;
	return 0;
}

static const char *folder(void)
{
	const char *dir = getenv("SPOOLER_DIR");
	return dir && *dir ? dir : ".";
}

static void load(void)
{
	char path[4096], line[8192];
	FILE *f;
	while (nRecords > 0)
		free(records[--nRecords]);
	snprintf(path, sizeof path, "%s/spooler.txt", folder());
	if (!(f = fopen(path, "r")))
		return;
	while (nRecords < MAX_RECORDS && fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (*line)
			records[nRecords++] = strdup(line);
	}
	fclose(f);
}

static void save(void)
{
	char path[4096];
	FILE *f;
	mkdir(folder(), 0777);
	snprintf(path, sizeof path, "%s/spooler.txt", folder());
	if (!(f = fopen(path, "w")))
		return;
	for (int i = 0; i < nRecords; i++)
		fprintf(f, "%s\n", records[i]);
	fclose(f);
}

/* Copies field n (0 = kind, 1 = name) of a record into out. */
static const char *field(const char *record, int n, char *out, size_t size)
{
	while (n-- > 0 && (record = strchr(record, '\t')))
		record++;
	if (!record)
		record = "";
	size_t len = strcspn(record, "\t");
	if (len >= size)
		len = size - 1;
	memcpy(out, record, len);
	out[len] = 0;
	return out;
}

static int find(const char *kind, const char *name)
{
	char value[1024];
	for (int i = 0; i < nRecords; i++)
		if (!strcmp(field(records[i], 0, value, sizeof value), kind)
			&& !strcmp(field(records[i], 1, value, sizeof value), name ? name : ""))
			return i;
	return -1;
}

static int add(const char *record)
{
	if (nRecords < MAX_RECORDS)
		records[nRecords++] = strdup(record);
	save();
	return 1;
}

static int removeRecord(int i)
{
	free(records[i]);
	records[i] = records[--nRecords];
	save();
	return 1;
}

static const char *text(const char *s)
{
	return s ? s : "";
}

static char *narrow(const uint16_t *s, char *out, size_t size)
{
	size_t n = 0;
	while (s && s[n] && n + 1 < size) {
		out[n] = (char)s[n];
		n++;
	}
	out[n] = 0;
	return out;
}

static int openHandle(const char *kind, const char *name)
{
	char entry[1024];
	snprintf(entry, sizeof entry, "%s\t%s", kind, name);
	for (int i = 0; i < MAX_HANDLES; i++)
		if (!handles[i]) {
			handles[i] = strdup(entry);
			return i + 1;
		}
	return fail(ERROR_INVALID_HANDLE);
}

/* The name behind a handle of that kind, or NULL. */
static const char *handleName(int h, const char *kind)
{
	size_t len = strlen(kind);
	if (h < 1 || h > MAX_HANDLES || !handles[h - 1])
		return NULL;
	if (strncmp(handles[h - 1], kind, len) || handles[h - 1][len] != '\t')
		return NULL;
	return handles[h - 1] + len + 1;
}

static int addPort(const char *port, const char *monitor)
{
	char record[4096];
	load();
	if (find("port", port) >= 0)
		return ERROR_ALREADY_EXISTS;
	snprintf(record, sizeof record, "port\t%s\t%s", port, monitor);
	add(record);
	return 0;
}

int EnumMonitorsA(const char *server, int level, unsigned char *buffer, int size, int *needed, int *returned)
{
	char name[1024];
	int count = 0, need = 0;
	load();
	for (int i = 0; i < nRecords; i++)
		if (!strcmp(field(records[i], 0, name, sizeof name), "monitor")) {
			count++;
			need += sizeof(char *) + strlen(field(records[i], 1, name, sizeof name)) + 1;
		}
	*needed = need;
	*returned = 0;
	if (level != 1)
		return fail(ERROR_INVALID_LEVEL);
	if (need > size)
		return fail(ERROR_INSUFFICIENT_BUFFER);
	char **entries = (char **)buffer; /* MONITOR_INFO_1A: one name pointer each, the names after them */
	char *names = (char *)buffer + count * sizeof(char *);
	for (int i = 0; i < nRecords; i++)
		if (!strcmp(field(records[i], 0, name, sizeof name), "monitor")) {
			entries[(*returned)++] = names;
			names = stpcpy(names, field(records[i], 1, name, sizeof name)) + 1;
		}
	return 1;
}

int AddMonitor(const char *server, int level, MONITOR_INFO_2A *monitor)
{
	char record[2048];
	if (level != 2)
		return fail(ERROR_INVALID_LEVEL);
	load();
	if (find("monitor", monitor->pName) >= 0)
		return fail(ERROR_PRINT_MONITOR_ALREADY_INSTALLED);
	snprintf(record, sizeof record, "monitor\t%s\t%s\t%s", text(monitor->pName), text(monitor->pEnvironment),
		text(monitor->pDLLName));
	return add(record);
}

int DeleteMonitorA(const char *server, const char *environment, const char *name)
{
	load();
	int i = find("monitor", name);
	return i < 0 ? fail(ERROR_UNKNOWN_PRINT_MONITOR) : removeRecord(i);
}

int OpenPrinter(const char *name, int *handle, void *defaults)
{
	const char *kind = "printer";
	*handle = 0;
	if (name && !strncmp(name, ",XcvMonitor ", 12)) {
		kind = "monitor";
		name += 12;
	}
	load();
	if (!name || find(kind, name) < 0)
		return fail(ERROR_INVALID_PRINTER_NAME);
	return (*handle = openHandle(kind, name)) != 0;
}

int ClosePrinter(int handle)
{
	if (handle < 1 || handle > MAX_HANDLES || !handles[handle - 1])
		return fail(ERROR_INVALID_HANDLE);
	free(handles[handle - 1]);
	handles[handle - 1] = NULL;
	return 1;
}

int XcvDataW(int handle, const uint16_t *action, const uint16_t *input, int inputSize, uint16_t *output,
	int outputSize, int *needed, int *status)
{
	char name[1024];
	const char *monitor = handleName(handle, "monitor");
	if (!monitor)
		return fail(ERROR_INVALID_HANDLE);
	if (strcmp(narrow(action, name, sizeof name), "AddPort"))
		return fail(ERROR_NOT_SUPPORTED);
	*needed = 0;
	*status = addPort(narrow(input, name, sizeof name), monitor);
	return 1;
}

int AddPort(const char *server, void *window, const char *port)
{
	int status = addPort(text(port), "");
	return status ? fail(status) : 1;
}

int DeletePortA(const char *server, void *window, const char *port)
{
	load();
	int i = find("port", port);
	return i < 0 ? fail(ERROR_UNKNOWN_PORT) : removeRecord(i);
}

int GetPrinterDriverDirectoryW(const uint16_t *server, const uint16_t *environment, int level, uint16_t *path,
	int size, int *needed)
{
	char dir[4096], env[256];
	snprintf(dir, sizeof dir, "%s/drivers", folder());
	mkdir(folder(), 0777);
	mkdir(dir, 0777);
	strcat(dir, strstr(narrow(environment, env, sizeof env), "x64") ? "/x64" : "/W32X86");
	size_t len = strlen(dir);
	*needed = (int)(len + 1) * 2;
	if (*needed > size)
		return fail(ERROR_INSUFFICIENT_BUFFER);
	for (size_t i = 0; i <= len; i++)
		path[i] = (unsigned char)dir[i];
	return 1;
}

int AddPrinterDriverA(const char *server, int level, DRIVER_INFO_3A *driver)
{
	char record[8192], dependent[4096] = "";
	if (level != 3)
		return fail(ERROR_INVALID_LEVEL);
	if (access(text(driver->pDriverPath), F_OK) || access(text(driver->pDataFile), F_OK)
		|| access(text(driver->pConfigFile), F_OK))
		return fail(ERROR_FILE_NOT_FOUND);
	for (const char *file = driver->pDependentFiles; file && *file; file += strlen(file) + 1) {
		if (*dependent)
			strncat(dependent, ",", sizeof dependent - strlen(dependent) - 1);
		strncat(dependent, file, sizeof dependent - strlen(dependent) - 1);
	}
	load();
	int i = find("driver", driver->pName);
	if (i >= 0)
		removeRecord(i);
	snprintf(record, sizeof record, "driver\t%s\t%s\t%s\t%s\t%s\t%s\t%s", text(driver->pName),
		text(driver->pEnvironment), text(driver->pDriverPath), text(driver->pDataFile), text(driver->pConfigFile),
		text(driver->pHelpFile), dependent);
	return add(record);
}

int DeletePrinterDriverA(const char *server, const char *environment, const char *name)
{
	char value[1024];
	load();
	int i = find("driver", name);
	if (i < 0)
		return fail(ERROR_UNKNOWN_PRINTER_DRIVER);
	for (int j = 0; j < nRecords; j++)
		if (!strcmp(field(records[j], 0, value, sizeof value), "printer")
			&& !strcmp(field(records[j], 3, value, sizeof value), name))
			return fail(ERROR_PRINTER_DRIVER_IN_USE);
	return removeRecord(i);
}

int AddPrinter(const char *server, int level, PRINTER_INFO_2A *printer)
{
	char record[4096];
	if (level != 2)
		return fail(ERROR_INVALID_LEVEL);
	load();
	if (find("port", printer->pPortName) < 0)
		return fail(ERROR_UNKNOWN_PORT);
	if (find("driver", printer->pDriverName) < 0)
		return fail(ERROR_UNKNOWN_PRINTER_DRIVER);
	if (!printer->pPrinterName || find("printer", printer->pPrinterName) >= 0)
		return fail(ERROR_PRINTER_ALREADY_EXISTS);
	snprintf(record, sizeof record, "printer\t%s\t%s\t%s\t%s\t%u", printer->pPrinterName, printer->pPortName,
		printer->pDriverName, text(printer->pShareName), printer->Attributes);
	add(record);
	return openHandle("printer", printer->pPrinterName);
}

int DeletePrinter(int handle)
{
	const char *name = handleName(handle, "printer");
	if (!name)
		return fail(ERROR_INVALID_HANDLE);
	load();
	int i = find("printer", name);
	return i < 0 ? fail(ERROR_INVALID_PRINTER_NAME) : removeRecord(i);
}

int Wow64DisableWow64FsRedirection(void **oldValue)
{
	*oldValue = NULL;
	return 1;
}

int Wow64RevertWow64FsRedirection(void *oldValue)
{
	return 1;
}

uint32_t GetLastError(void)
{
	return lastError;
}
