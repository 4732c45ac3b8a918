/* Stand-in for Windows Installer's msi.dll on Linux, built as msi.dll.so for MsiHelper's
 * DllImport("msi.dll"). It exports the entry points that MsiDll declares, with the parameter types
 * of those declarations, reads real .msi files through Debian's libmsi and takes the installed
 * products from the text file that stubs/msiexec keeps: a line per product, product code, package
 * code and package path, separated by tabs, at $MSI_STUB_PRODUCTS (default /tmp/msi-stub-products).
 * Handles are pointer-sized slots of a table; strings are UTF-16. */
#include <libmsi.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum {
	ERROR_SUCCESS = 0, ERROR_INVALID_PARAMETER = 87, ERROR_CALL_NOT_IMPLEMENTED = 120,
	ERROR_MORE_DATA = 234, ERROR_NO_MORE_ITEMS = 259, ERROR_UNKNOWN_PRODUCT = 1605,
	ERROR_UNKNOWN_PROPERTY = 1608, ERROR_INVALID_HANDLE_STATE = 1609,
	ERROR_INSTALL_PACKAGE_OPEN_FAILED = 1619, ERROR_PRODUCT_VERSION = 1638
};

/* A slot holds a database (MsiOpenDatabase, MsiOpenPackage, MsiOpenProduct) or summary information. */
static struct { LibmsiDatabase *db; LibmsiSummaryInfo *si; } slots[256];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static intptr_t add_slot(LibmsiDatabase *db, LibmsiSummaryInfo *si)
{
	intptr_t h = 0;
	pthread_mutex_lock(&lock);
	for (intptr_t i = 1; i < 256 && !h; i++)
		if (!slots[i].db && !slots[i].si) {
			slots[i].db = db;
			slots[i].si = si;
			h = i;
		}
	pthread_mutex_unlock(&lock);
	/* A full table gives no handle and releases what it was given. */
	if (!h)
		g_object_unref(db ? (gpointer)db : (gpointer)si);
	return h;
}

static int valid(intptr_t h)
{
	return h > 0 && h < 256 && (slots[h].db || slots[h].si);
}

static char *utf8(const uint16_t *s)
{
	return s ? g_utf16_to_utf8(s, -1, NULL, NULL, NULL) : NULL;
}

/* Copies s into a buffer of *pcch characters; *pcch becomes its length without the null. */
static uint32_t put(const char *s, uint16_t *buf, int32_t *pcch)
{
	glong n;
	gunichar2 *w = g_utf8_to_utf16(s ? s : "", -1, NULL, &n, NULL);
	uint32_t rc = buf && n < *pcch ? ERROR_SUCCESS : ERROR_MORE_DATA;
	if (rc == ERROR_SUCCESS)
		memcpy(buf, w, (n + 1) * sizeof *w);
	*pcch = n;
	g_free(w);
	return rc;
}

/* The fields of the installed product at index, or with this product code: product, package, path. */
static gchar **installed(uint32_t index, const char *product)
{
	const char *file = getenv("MSI_STUB_PRODUCTS");
	gchar *text = NULL, **lines, **found = NULL;
	if (!g_file_get_contents(file ? file : "/tmp/msi-stub-products", &text, NULL, NULL))
		return NULL;
	lines = g_strsplit(text, "\n", -1);
	for (gchar **l = lines; *l && !found; l++) {
		gchar **f = g_strsplit(*l, "\t", 3);
		if (g_strv_length(f) == 3 && (product ? !g_ascii_strcasecmp(f[0], product) : index-- == 0))
			found = f;
		else
			g_strfreev(f);
	}
	g_strfreev(lines);
	g_free(text);
	return found;
}

static char *property(LibmsiDatabase *db, const char *name)
{
	char *value = NULL;
	LibmsiQuery *q = libmsi_query_new(db, "SELECT `Value` FROM `Property` WHERE `Property` = ?", NULL);
	LibmsiRecord *param = libmsi_record_new(1), *row;
	libmsi_record_set_string(param, 1, name);
	if (q && libmsi_query_execute(q, param, NULL) && (row = libmsi_query_fetch(q, NULL))) {
		value = libmsi_record_get_string(row, 1);
		g_object_unref(row);
	}
	if (q)
		g_object_unref(q);
	g_object_unref(param);
	return value;
}

static char *package_code(LibmsiDatabase *db)
{
	LibmsiSummaryInfo *si = libmsi_summary_info_new(db, 0, NULL);
	char *code = si ? g_strdup(libmsi_summary_info_get_string(si, LIBMSI_PROPERTY_UUID, NULL)) : NULL;
	if (si)
		g_object_unref(si);
	return code;
}

static uint32_t open_database(const char *path, intptr_t *phDatabase)
{
	LibmsiDatabase *db = path ? libmsi_database_new(path, LIBMSI_DB_FLAGS_READONLY, NULL, NULL) : NULL;
	return db && (*phDatabase = add_slot(db, NULL)) ? ERROR_SUCCESS : ERROR_INSTALL_PACKAGE_OPEN_FAILED;
}

uint32_t MsiCloseHandle(intptr_t hAny)
{
	if (hAny == 0)
		return ERROR_SUCCESS;
	if (!valid(hAny))
		return ERROR_INVALID_HANDLE_STATE;
	pthread_mutex_lock(&lock);
	if (slots[hAny].db)
		g_object_unref(slots[hAny].db);
	if (slots[hAny].si)
		g_object_unref(slots[hAny].si);
	slots[hAny].db = NULL;
	slots[hAny].si = NULL;
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
}

uint32_t MsiEnumProductsW(uint32_t iProductIndex, uint16_t *lpProductBuf)
{
	gchar **f = installed(iProductIndex, NULL);
	int32_t size = 39;
	if (!f)
		return ERROR_NO_MORE_ITEMS;
	uint32_t rc = lpProductBuf ? put(f[0], lpProductBuf, &size) : ERROR_INVALID_PARAMETER;
	g_strfreev(f);
	return rc;
}

uint32_t MsiOpenDatabaseW(const uint16_t *szDatabasePath, intptr_t szPersist, intptr_t *phDatabase)
{
	/* Only MSIDBOPEN_READONLY (0), the mode MsiDll asks for, is offered. */
	if (szPersist != 0)
		return ERROR_CALL_NOT_IMPLEMENTED;
	char *path = utf8(szDatabasePath);
	uint32_t rc = open_database(path, phDatabase);
	g_free(path);
	return rc;
}

uint32_t MsiGetSummaryInformationW(intptr_t hDatabase, const uint16_t *szDatabasePath, uint32_t uiUpdateCount, intptr_t *phSummaryInfo)
{
	if (!valid(hDatabase) || !slots[hDatabase].db)
		return ERROR_INVALID_HANDLE_STATE;
	LibmsiSummaryInfo *si = libmsi_summary_info_new(slots[hDatabase].db, uiUpdateCount, NULL);
	return si && (*phSummaryInfo = add_slot(NULL, si)) ? ERROR_SUCCESS : ERROR_INSTALL_PACKAGE_OPEN_FAILED;
}

uint32_t MsiSummaryInfoGetPropertyW(intptr_t hSummaryInfo, uint32_t uiProperty, uintptr_t *puiDataType, intptr_t *piValue, int32_t *pftValue, uint16_t *szValueBuf, int32_t *pcchValueBuf)
{
	if (!valid(hSummaryInfo) || !slots[hSummaryInfo].si)
		return ERROR_INVALID_HANDLE_STATE;
	LibmsiSummaryInfo *si = slots[hSummaryInfo].si;
	/* Windows' variant types: VT_EMPTY, VT_I4, VT_LPSTR, VT_FILETIME. */
	static const uintptr_t variant[] = { 0, 3, 30, 64 };
	LibmsiPropertyType type = libmsi_summary_info_get_property_type(si, uiProperty, NULL);
	if (puiDataType)
		*puiDataType = type < 4 ? variant[type] : 0;
	if (type == LIBMSI_PROPERTY_TYPE_INT && piValue)
		*piValue = libmsi_summary_info_get_int(si, uiProperty, NULL);
	/* The declared int holds the FILETIME's first field, its low 32 bits. */
	if (type == LIBMSI_PROPERTY_TYPE_FILETIME && pftValue)
		*pftValue = (int32_t)libmsi_summary_info_get_filetime(si, uiProperty, NULL);
	if (type == LIBMSI_PROPERTY_TYPE_STRING)
		return pcchValueBuf ? put(libmsi_summary_info_get_string(si, uiProperty, NULL), szValueBuf, pcchValueBuf) : ERROR_INVALID_PARAMETER;
	return ERROR_SUCCESS;
}

uint32_t MsiOpenPackageW(const uint16_t *szPackagePath, intptr_t *hProduct)
{
	intptr_t h;
	uint32_t rc = MsiOpenDatabaseW(szPackagePath, 0, &h);
	if (rc != ERROR_SUCCESS)
		return rc;
	char *product = property(slots[h].db, "ProductCode"), *package = package_code(slots[h].db);
	gchar **f = product ? installed(0, product) : NULL;
	/* The product is installed, but from a package with another package code. */
	if (f && (!package || g_ascii_strcasecmp(f[1], package))) {
		rc = ERROR_PRODUCT_VERSION;
		MsiCloseHandle(h);
	} else
		*hProduct = h;
	g_strfreev(f);
	g_free(product);
	g_free(package);
	return rc;
}

uint32_t MsiGetProductPropertyW(intptr_t hProduct, const uint16_t *szProperty, uint16_t *lpValueBuf, int32_t *pcchValueBuf)
{
	if (!valid(hProduct) || !slots[hProduct].db)
		return ERROR_INVALID_HANDLE_STATE;
	char *name = utf8(szProperty), *value = name ? property(slots[hProduct].db, name) : NULL;
	uint32_t rc = !value ? ERROR_UNKNOWN_PROPERTY : pcchValueBuf ? put(value, lpValueBuf, pcchValueBuf) : ERROR_INVALID_PARAMETER;
	g_free(name);
	g_free(value);
	return rc;
}

/* Opens the package that an installed product was installed from; hProduct points to the handle. */
uint32_t MsiOpenProductW(const uint16_t *szProduct, intptr_t *hProduct)
{
	if (!hProduct)
		return ERROR_INVALID_PARAMETER;
	char *product = utf8(szProduct);
	gchar **f = product ? installed(0, product) : NULL;
	uint32_t rc = ERROR_UNKNOWN_PRODUCT;
	if (f)
		rc = open_database(f[2], hProduct);
	g_strfreev(f);
	g_free(product);
	return rc;
}
