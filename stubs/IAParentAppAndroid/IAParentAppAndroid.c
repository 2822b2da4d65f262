/*
 * Stand-in for the native parent-app library that the Android bridges load as IAParentAppAndroid,
 * and for its cloud server: neither can be had here. Rows, default rows and binaries are kept in
 * a local SQLite store; the server is a SQLite file on this machine. Sign-in, the parent area and
 * the shop are plain stand-ins (the shop answers unpaid). Its settings are environment variables,
 * listed in README.md. The sqlite3_* exports resolve through the linked libsqlite3.
 *
 * As the bridges expect: strings come in as char*, a bool is a 4-byte int, and every buffer,
 * string or array handed back is allocated with malloc and is never NULL.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <bson/bson.h>
#include <sqlite3.h>

#define TEXT(s) ((s) ? (s) : "")

typedef void (*VoidCallback)(void);
typedef void (*IntCallback)(int);
typedef void (*StringCallback)(const char *);
typedef void (*MergeCallback)(const void *local, int localLength, const void *remote, int remoteLength, void **merged, int *mergedLength);

static const uint8_t EMPTY_DOCUMENT[5] = { 5, 0, 0, 0, 0 };

static sqlite3 *g_local;
static char *g_serverAddress;
static char g_environment[64] = "PROD";

static VoidCallback g_parentUIClose;
static int g_parentUIOpen;
static StringCallback g_artifactViewer;
static VoidCallback g_shopViewer;
static int g_approveNextPurchase;
static int g_holdNextPurchase;

/* What the library is told and keeps, by name. */
static struct { char name[64]; char *value; } g_kept[32];

static void keep(const char *name, const char *value)
{
	int i = 0;
	while (i < 31 && g_kept[i].name[0] && strcmp(g_kept[i].name, name) != 0)
		i++;
	snprintf(g_kept[i].name, sizeof g_kept[i].name, "%s", name);
	free(g_kept[i].value);
	g_kept[i].value = strdup(TEXT(value));
}

static void keep_callback(const char *name, const char *gameObjectName, const char *methodName, const char *parameter)
{
	char value[1024];
	snprintf(value, sizeof value, "%s;%s;%s", TEXT(gameObjectName), TEXT(methodName), TEXT(parameter));
	keep(name, value);
}

static const char *setting(const char *name, const char *fallback)
{
	const char *value = getenv(name);
	return value ? value : fallback;
}

static void hand_back(const void *data, int length, void **out, int *outLength)
{
	*out = malloc(length > 0 ? length : 1);
	if (length > 0)
		memcpy(*out, data, length);
	*outLength = length;
}

/* Prepares sql on the local store and binds count strings to ?1..?count. */
static sqlite3_stmt *prepare(const char *sql, int count, ...)
{
	sqlite3_stmt *statement = NULL;
	va_list args;
	if (!g_local || sqlite3_prepare_v2(g_local, sql, -1, &statement, NULL) != SQLITE_OK) {
		fprintf(stderr, "IAParentAppAndroid: %s\n", g_local ? sqlite3_errmsg(g_local) : "no local store");
		return NULL;
	}
	va_start(args, count);
	for (int i = 1; i <= count; i++) {
		const char *value = va_arg(args, const char *);
		sqlite3_bind_text(statement, i, TEXT(value), -1, SQLITE_TRANSIENT);
	}
	va_end(args);
	return statement;
}

static void run(sqlite3_stmt *statement)
{
	if (statement) {
		while (sqlite3_step(statement) == SQLITE_ROW)
			;
		sqlite3_finalize(statement);
	}
}

static void create_schema(const char *schema)
{
	char *sql = sqlite3_mprintf(
		"CREATE TABLE IF NOT EXISTS %s.rows (tbl TEXT NOT NULL, parent TEXT NOT NULL, child TEXT NOT NULL, game TEXT NOT NULL, object TEXT NOT NULL, body BLOB NOT NULL, PRIMARY KEY (tbl, parent, child, game, object));"
		"CREATE TABLE IF NOT EXISTS %s.binaries (parent TEXT NOT NULL, guid TEXT NOT NULL, data BLOB NOT NULL, PRIMARY KEY (parent, guid));"
		"CREATE TABLE IF NOT EXISTS %s.meta (name TEXT PRIMARY KEY, value TEXT NOT NULL);",
		schema, schema, schema);
	sqlite3_exec(g_local, sql, NULL, NULL, NULL);
	sqlite3_free(sql);
}

/* The server file is attached to the local store for the length of one exchange. */
static int attach_server(void)
{
	sqlite3_stmt *statement;
	int result;
	if (!g_local || !g_serverAddress || !*g_serverAddress)
		return 0;
	statement = prepare("ATTACH DATABASE ?1 AS server", 1, g_serverAddress);
	result = statement ? sqlite3_step(statement) : SQLITE_ERROR;
	sqlite3_finalize(statement);
	if (result != SQLITE_DONE) {
		fprintf(stderr, "IAParentAppAndroid: cannot reach the server %s\n", g_serverAddress);
		return 0;
	}
	create_schema("server");
	return 1;
}

static void detach_server(void)
{
	sqlite3_exec(g_local, "DETACH DATABASE server", NULL, NULL, NULL);
}

/* The first column of the first row as a malloc'd copy, or 0 when there is none. */
static int read_blob(sqlite3_stmt *statement, void **out, int *outLength)
{
	int found = statement && sqlite3_step(statement) == SQLITE_ROW;
	if (found)
		hand_back(sqlite3_column_blob(statement, 0), sqlite3_column_bytes(statement, 0), out, outLength);
	sqlite3_finalize(statement);
	return found;
}

static void set_row(const char *table, const char *parent, const char *child, const char *game, const char *object, const void *data, int length)
{
	sqlite3_stmt *statement = prepare(
		"INSERT INTO main.rows (tbl, parent, child, game, object, body) VALUES (?1, ?2, ?3, ?4, ?5, ?6) "
		"ON CONFLICT (tbl, parent, child, game, object) DO UPDATE SET body = excluded.body",
		5, table, parent, child, game, object);
	if (statement)
		sqlite3_bind_blob(statement, 6, length > 0 ? data : "", length, SQLITE_TRANSIENT);
	run(statement);
}

static int get_row(const char *table, const char *parent, const char *child, const char *game, const char *object, void **out, int *outLength)
{
	return read_blob(prepare("SELECT body FROM main.rows WHERE tbl = ?1 AND parent = ?2 AND child = ?3 AND game = ?4 AND object = ?5",
		5, table, parent, child, game, object), out, outLength);
}

/* ---- The cloud client ---- */

void CloudServices_Deinitialize(void)
{
	if (g_local)
		sqlite3_close(g_local);
	g_local = NULL;
}

void CloudServices_Initialize(const char *serverAddress, const char *serverAuth)
{
	const char *path = setting("IAPARENT_LOCAL_STORE", "local-store.sqlite");
	CloudServices_Deinitialize();
	free(g_serverAddress);
	g_serverAddress = strdup(TEXT(serverAddress));
	if (sqlite3_open(path, &g_local) != SQLITE_OK) {
		fprintf(stderr, "IAParentAppAndroid: cannot open the local store %s\n", path);
		sqlite3_close(g_local);
		g_local = NULL;
		return;
	}
	create_schema("main");
}

void CloudServices_InsertLocalDefaultData(const uint8_t *bsonData, int length)
{
	bson_t document;
	bson_iter_t tables, games, objects;
	if (!bson_init_static(&document, bsonData, length) || !bson_iter_init(&tables, &document))
		return;
	while (bson_iter_next(&tables)) {
		if (!BSON_ITER_HOLDS_DOCUMENT(&tables) || !bson_iter_recurse(&tables, &games))
			continue;
		while (bson_iter_next(&games)) {
			if (!BSON_ITER_HOLDS_DOCUMENT(&games) || !bson_iter_recurse(&games, &objects))
				continue;
			while (bson_iter_next(&objects)) {
				uint32_t rowLength;
				const uint8_t *row;
				if (!BSON_ITER_HOLDS_DOCUMENT(&objects))
					continue;
				bson_iter_document(&objects, &rowLength, &row);
				set_row(bson_iter_key(&tables), "", "", bson_iter_key(&games), bson_iter_key(&objects), row, rowLength);
			}
		}
	}
}

void CloudServices_GetRow(const char *table, const char *parent, const char *token, const char *child, const char *game, const char *object, void **out, int *outLength)
{
	if (!get_row(table, parent, child, game, object, out, outLength))
		hand_back(EMPTY_DOCUMENT, sizeof EMPTY_DOCUMENT, out, outLength);
}

void CloudServices_GetRows(const char *table, const char *parent, const char *token, const char *child, const char *game,
	char ***rowIDs, int *rowIDsLength, void ***rowValues, int32_t **rowValuesLengths)
{
	int count = 0, capacity = 8;
	char **ids = malloc(capacity * sizeof *ids);
	void **values = malloc(capacity * sizeof *values);
	int32_t *lengths = malloc((capacity + 1) * sizeof *lengths);
	sqlite3_stmt *statement = prepare("SELECT object, body FROM main.rows WHERE tbl = ?1 AND parent = ?2 AND child = ?3 AND game = ?4 ORDER BY rowid",
		4, table, parent, child, game);
	while (statement && sqlite3_step(statement) == SQLITE_ROW) {
		int length;
		if (count == capacity) {
			capacity *= 2;
			ids = realloc(ids, capacity * sizeof *ids);
			values = realloc(values, capacity * sizeof *values);
			lengths = realloc(lengths, (capacity + 1) * sizeof *lengths);
		}
		ids[count] = strdup((const char *)sqlite3_column_text(statement, 0));
		hand_back(sqlite3_column_blob(statement, 1), sqlite3_column_bytes(statement, 1), &values[count], &length);
		lengths[++count] = length;
	}
	sqlite3_finalize(statement);
	/* The length block starts with the number of values plus one. */
	lengths[0] = count + 1;
	*rowIDs = ids;
	*rowIDsLength = count;
	*rowValues = values;
	*rowValuesLengths = lengths;
}

void CloudServices_SetRow(const char *table, const char *parent, const char *token, const char *child, const char *game, const char *object, const uint8_t *bsonData, int length)
{
	set_row(table, parent, child, game, object, bsonData, length);
}

void CloudServices_DeleteRow(const char *table, const char *parent, const char *token, const char *child, const char *game, const char *object)
{
	run(prepare("DELETE FROM main.rows WHERE tbl = ?1 AND parent = ?2 AND child = ?3 AND game = ?4 AND object = ?5",
		5, table, parent, child, game, object));
}

void CloudServices_MergeInDefaultData(const char *table, const char *parent, const char *token, const char *child, const char *game)
{
	run(prepare("INSERT INTO main.rows (tbl, parent, child, game, object, body) "
		"SELECT tbl, ?2, ?3, game, object, body FROM main.rows WHERE tbl = ?1 AND parent = '' AND child = '' AND game = ?4 ORDER BY rowid "
		"ON CONFLICT DO NOTHING", 4, table, parent, child, game));
}

void CloudServices_PushTablesToServer(const char *parent, const char *token)
{
	if (!*TEXT(parent) || !attach_server())
		return;
	run(prepare("INSERT INTO server.rows SELECT tbl, parent, child, game, object, body FROM main.rows WHERE parent = ?1 ORDER BY rowid "
		"ON CONFLICT (tbl, parent, child, game, object) DO UPDATE SET body = excluded.body", 1, parent));
	run(prepare("INSERT INTO server.binaries SELECT ?1, guid, data FROM main.binaries WHERE true "
		"ON CONFLICT (parent, guid) DO UPDATE SET data = excluded.data", 1, parent));
	detach_server();
}

void CloudServices_UpdateTablesFromServer(const char *parent, const char *token)
{
	if (!*TEXT(parent) || !attach_server())
		return;
	run(prepare("INSERT INTO main.rows SELECT tbl, parent, child, game, object, body FROM server.rows WHERE parent = ?1 ORDER BY rowid "
		"ON CONFLICT (tbl, parent, child, game, object) DO UPDATE SET body = excluded.body", 1, parent));
	detach_server();
}

void CloudServices_UpdateGameDataFromServer(const char *parent, const char *token, const char *child, const char *game, MergeCallback merge)
{
	void *remote, *local, *merged;
	int remoteLength, localLength, mergedLength;
	int found;
	if (!*TEXT(parent) || !attach_server())
		return;
	found = read_blob(prepare("SELECT body FROM server.rows WHERE tbl = 'GameData' AND parent = ?1 AND child = ?2 AND game = ?3 AND object = 'GameData'",
		3, parent, child, game), &remote, &remoteLength);
	detach_server();
	if (!found)
		return;
	if (get_row("GameData", parent, child, game, "GameData", &local, &localLength)) {
		/* The merged buffer was allocated by the caller with AllocHGlobal, which is malloc here. */
		merge(local, localLength, remote, remoteLength, &merged, &mergedLength);
		set_row("GameData", parent, child, game, "GameData", merged, mergedLength);
		free(merged);
		free(local);
	} else {
		set_row("GameData", parent, child, game, "GameData", remote, remoteLength);
	}
	free(remote);
}

void CloudServices_StoreBinary(const char *guid, const uint8_t *data, int length)
{
	sqlite3_stmt *statement = prepare("INSERT INTO main.binaries (parent, guid, data) VALUES ('', ?1, ?2) "
		"ON CONFLICT (parent, guid) DO UPDATE SET data = excluded.data", 1, guid);
	if (statement)
		sqlite3_bind_blob(statement, 2, length > 0 ? (const void *)data : "", length, SQLITE_TRANSIENT);
	run(statement);
}

int CloudServices_IsBinaryDownloaded(const char *guid)
{
	sqlite3_stmt *statement = prepare("SELECT 1 FROM main.binaries WHERE guid = ?1", 1, guid);
	int found = statement && sqlite3_step(statement) == SQLITE_ROW;
	sqlite3_finalize(statement);
	return found;
}

void CloudServices_DownloadBinary(const char *parent, const char *token, const char *guid, IntCallback completeCallback, int callbackData)
{
	if (attach_server()) {
		run(prepare("INSERT INTO main.binaries SELECT '', guid, data FROM server.binaries WHERE parent = ?1 AND guid = ?2 "
			"ON CONFLICT (parent, guid) DO UPDATE SET data = excluded.data", 2, parent, guid));
		detach_server();
	}
	if (completeCallback)
		completeCallback(callbackData);
}

void CloudServices_GetBinary(const char *guid, void **out, int *outLength)
{
	if (!read_blob(prepare("SELECT data FROM main.binaries WHERE guid = ?1", 1, guid), out, outLength))
		hand_back(NULL, 0, out, outLength);
}

/* ---- The parent API: settings and sign-in ---- */

char *ParentAPI_GetServerURL(void)
{
	char url[4096];
	snprintf(url, sizeof url, "%s/%s.sqlite", setting("IAPARENT_SERVER_DIR", "."), g_environment);
	return strdup(url);
}

char *ParentAPI_GetServerAuth(void)
{
	return strdup(setting("IAPARENT_SERVER_AUTH", ""));
}

char *ParentAPI_GetSWID(void)
{
	return strdup(setting("IAPARENT_PARENT_ID", ""));
}

char *ParentAPI_GetAccessToken(void)
{
	return strdup(setting("IAPARENT_ACCESS_TOKEN", ""));
}

/* Made once per local store and kept in it. */
char *ParentAPI_GetAnalyticsUID(void)
{
	void *uid;
	int length;
	unsigned char random[16];
	char made[33], *result;
	FILE *source;
	if (read_blob(prepare("SELECT CAST(value AS BLOB) FROM main.meta WHERE name = 'AnalyticsUID'", 0), &uid, &length)) {
		result = malloc(length + 1);
		memcpy(result, uid, length);
		result[length] = 0;
		free(uid);
		return result;
	}
	if (!g_local)
		return strdup("");
	source = fopen("/dev/urandom", "rb");
	if (!source || fread(random, 1, sizeof random, source) != sizeof random)
		return strdup("");
	fclose(source);
	for (int i = 0; i < 16; i++)
		snprintf(made + 2 * i, 3, "%02x", random[i]);
	run(prepare("INSERT INTO main.meta (name, value) VALUES ('AnalyticsUID', ?1)", 1, made));
	return strdup(made);
}

void ParentAPI_SetServerEnvironment(const char *environment)
{
	if (*TEXT(environment))
		snprintf(g_environment, sizeof g_environment, "%s", environment);
}

void ParentAPI_SetCertificatePinningEnabled(int enabled)
{
	keep("CertificatePinningEnabled", enabled ? "1" : "0");
}

void ParentAPI_SetEnvironmentKey(const char *parameter)
{
	keep("EnvironmentKey", parameter);
}

void ParentAPI_SetABTestingClientID(const char *clientId)
{
	keep("ABTestingClientID", clientId);
}

void ParentAPI_SetUpAnalytics(const char *key, const char *secret)
{
	keep("AnalyticsKey", key);
	keep("AnalyticsSecret", secret);
}

void ParentAPI_InitializeParentAPI_ForPlatform(VoidCallback initCallback, const char *platform)
{
	keep("Platform", platform);
	if (initCallback)
		initCallback();
}

void ParentAPI_RegisterArtifactViewerCallback(StringCallback artifactViewerCallback)
{
	g_artifactViewer = artifactViewerCallback;
}

void ParentAPI_RegisterShopViewerCallback(VoidCallback shopViewerCallback)
{
	g_shopViewer = shopViewerCallback;
}

void ParentAPI_SetInitCompleteCallback(const char *gameObjectName, const char *methodName, const char *parameter)
{
	keep_callback("InitCompleteCallback", gameObjectName, methodName, parameter);
}

void ParentAPI_SetParentAPICloseCallback(const char *gameObjectName, const char *methodName, const char *parameter)
{
	keep_callback("ParentAPICloseCallback", gameObjectName, methodName, parameter);
}

void ParentAPI_SetArtifactViewerCallback(const char *gameObjectName, const char *methodName, const char *parameter)
{
	keep_callback("ArtifactViewerCallback", gameObjectName, methodName, parameter);
}

void ParentAPI_SetShopViewerCallback(const char *gameObjectName, const char *methodName, const char *parameter)
{
	keep_callback("ShopViewerCallback", gameObjectName, methodName, parameter);
}

void ParentAPI_SetShopAvailableCallback(const char *gameObjectName, const char *methodName, const char *parameter)
{
	keep_callback("ShopAvailableCallback", gameObjectName, methodName, parameter);
}

void ParentAPI_SetPurchaseShopItemCallback(const char *gameObjectName, const char *methodName, const char *parameter)
{
	keep_callback("PurchaseShopItemCallback", gameObjectName, methodName, parameter);
}

void ParentAPI_SetRestorePurchaseCallback(const char *gameObjectName, const char *methodName, const char *parameter)
{
	keep_callback("RestorePurchaseCallback", gameObjectName, methodName, parameter);
}

/* ---- The parent area: a screen of the host app, so only its state is kept ---- */

void ParentAPI_OpenParentFunctionality(int isChildApp, VoidCallback closeCallback, const char *deepLink)
{
	char request[1024];
	snprintf(request, sizeof request, "%s;%s", isChildApp ? "child app" : "parent app", TEXT(deepLink));
	keep("ParentFunctionalityRequest", request);
	g_parentUIClose = closeCallback;
	g_parentUIOpen = 1;
}

int ParentAPI_IsParentFunctionalityOpen(void)
{
	return g_parentUIOpen;
}

/* ---- The shop: a catalog from a JSON file, and billing that answers unpaid ---- */

static bson_t *load_catalog(void)
{
	const char *path = setting("IAPARENT_SHOP_CATALOG", "");
	FILE *file = *path ? fopen(path, "rb") : NULL;
	bson_t *catalog = NULL;
	bson_error_t error;
	char *json;
	long length;
	if (!file)
		return NULL;
	fseek(file, 0, SEEK_END);
	length = ftell(file);
	fseek(file, 0, SEEK_SET);
	json = malloc(length + 1);
	if (fread(json, 1, length, file) == (size_t)length)
		catalog = bson_new_from_json((const uint8_t *)json, length, &error);
	if (!catalog)
		fprintf(stderr, "IAParentAppAndroid: cannot read the shop catalog %s\n", path);
	free(json);
	fclose(file);
	return catalog;
}

static const char *provider_id(const bson_t *item)
{
	bson_iter_t iter;
	if (bson_iter_init_find(&iter, item, "ProviderID") && BSON_ITER_HOLDS_UTF8(&iter))
		return bson_iter_utf8(&iter, NULL);
	return "";
}

/* The signed-in parent's entitlement rows. */
static int is_entitled(const char *shopItemId)
{
	void *row;
	int length, entitled = 0;
	bson_t document;
	bson_iter_t iter;
	if (!get_row("Entitlements", setting("IAPARENT_PARENT_ID", ""), "", "", shopItemId, &row, &length))
		return 0;
	if (bson_init_static(&document, row, length) && bson_iter_init_find(&iter, &document, "HasEntitlement"))
		entitled = bson_iter_as_bool(&iter);
	free(row);
	return entitled;
}

static void give_entitlement(const char *shopItemId)
{
	bson_t row = BSON_INITIALIZER;
	BSON_APPEND_BOOL(&row, "HasEntitlement", true);
	set_row("Entitlements", setting("IAPARENT_PARENT_ID", ""), "", "", shopItemId, bson_get_data(&row), row.len);
	bson_destroy(&row);
}

enum ShopList { ALL_ITEMS, PURCHASED_ITEMS, AVAILABLE_ITEMS, ONE_ITEM };

/* The catalog's items as {"ShopItems": [...]}, or with ONE_ITEM the item itself (an empty document when there is none). */
static void shop_items(enum ShopList list, const char *itemId, void **out, int *outLength)
{
	bson_t result = BSON_INITIALIZER, items, item;
	bson_t *catalog = load_catalog();
	bson_iter_t iter, element;
	int count = 0, found = 0;
	if (list != ONE_ITEM)
		bson_append_array_begin(&result, "ShopItems", -1, &items);
	if (catalog && bson_iter_init_find(&iter, catalog, "ShopItems") && BSON_ITER_HOLDS_ARRAY(&iter) && bson_iter_recurse(&iter, &element)) {
		while (!found && bson_iter_next(&element)) {
			uint32_t length;
			const uint8_t *data;
			char key[16];
			if (!BSON_ITER_HOLDS_DOCUMENT(&element))
				continue;
			bson_iter_document(&element, &length, &data);
			bson_init_static(&item, data, length);
			if (list == ONE_ITEM) {
				if ((found = strcmp(provider_id(&item), TEXT(itemId)) == 0))
					hand_back(data, length, out, outLength);
				continue;
			}
			if (list != ALL_ITEMS && is_entitled(provider_id(&item)) != (list == PURCHASED_ITEMS))
				continue;
			snprintf(key, sizeof key, "%d", count++);
			bson_append_document(&items, key, -1, &item);
		}
	}
	if (list != ONE_ITEM)
		bson_append_array_end(&result, &items);
	if (!found)
		hand_back(bson_get_data(&result), result.len, out, outLength);
	bson_destroy(&result);
	if (catalog)
		bson_destroy(catalog);
}

void ParentAPI_IsShopAvailable(IntCallback availableCallback)
{
	bson_t *catalog = load_catalog();
	if (catalog)
		bson_destroy(catalog);
	if (availableCallback)
		availableCallback(catalog != NULL);
}

void ParentAPI_GetShopItemsToDisplay(void **out, int *outLength)
{
	shop_items(ALL_ITEMS, NULL, out, outLength);
}

void ParentAPI_GetPurchasedShopItems(void **out, int *outLength)
{
	shop_items(PURCHASED_ITEMS, NULL, out, outLength);
}

void ParentAPI_GetAvailableShopItems(void **out, int *outLength)
{
	shop_items(AVAILABLE_ITEMS, NULL, out, outLength);
}

void ParentAPI_GetShopItemWithId(const char *itemId, void **out, int *outLength)
{
	shop_items(ONE_ITEM, itemId, out, outLength);
}

/* NotPurchased (0), unless a test's own call approved this purchase. */
void ParentAPI_PurchaseShopItem(const char *shopItemId, IntCallback purchaseCallback)
{
	int purchased = g_approveNextPurchase;
	g_approveNextPurchase = 0;
	if (g_holdNextPurchase) {
		g_holdNextPurchase = 0;
		return;
	}
	if (purchased)
		give_entitlement(shopItemId);
	if (purchaseCallback)
		purchaseCallback(purchased);
}

void ParentAPI_RestorePurchases(IntCallback restoreCallback)
{
	if (restoreCallback)
		restoreCallback(0);
}

void ParentAPI_GiveEntitlement(const char *shopItemId)
{
	give_entitlement(shopItemId);
}

/* The other app is the device's. */
void ParentAPI_SwitchAppsForShopItem(const char *shopItemId)
{
	keep("SwitchAppsForShopItem", shopItemId);
	printf("IAParentAppAndroid: switching apps for shop item %s\n", TEXT(shopItemId));
	fflush(stdout);
}

/* ---- The stand-in's own exports, called only by tests: the parent inside the parent area ---- */

void IAParentStub_CloseParentFunctionality(void)
{
	g_parentUIOpen = 0;
	if (g_parentUIClose)
		g_parentUIClose();
}

void IAParentStub_RequestArtifactViewer(const char *artifactId)
{
	if (g_artifactViewer)
		g_artifactViewer(artifactId);
}

void IAParentStub_RequestShopViewer(void)
{
	if (g_shopViewer)
		g_shopViewer();
}

/* The next purchase answers Purchased (1). */
void IAParentStub_ApproveNextPurchase(void)
{
	g_approveNextPurchase = 1;
}

/* The next purchase stays pending: the store does not answer it. */
void IAParentStub_HoldNextPurchase(void)
{
	g_holdNextPurchase = 1;
}

/* What the library was last told under name, or "" (a malloc'd copy). */
char *IAParentStub_GetKeptValue(const char *name)
{
	for (int i = 0; i < 32 && g_kept[i].name[0]; i++)
		if (strcmp(g_kept[i].name, TEXT(name)) == 0)
			return strdup(g_kept[i].value);
	return strdup("");
}
