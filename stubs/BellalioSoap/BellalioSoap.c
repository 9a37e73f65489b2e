/*
 * Stand-in for BellalioSoap.dll, the frame's native SOAP client that TeldaTia.DeviceNode and
 * TeldaTia.DeviceManage P/Invoke. No frame is here, so this is also a plain stand-in for the frame
 * itself: a frame is the sub-folder of the folder named by the setting FRAMES_DIR that is named by
 * its address; a missing folder is an unreachable frame. The frame keeps its media files in
 * "media", its properties as name=value lines in "properties", and reports a capacity of
 * FRAME_CAPACITY_KB (default 1048576) less the media's size. A requested file is copied from its
 * local path in chunks on a thread of its own. Answers that arrive later are queued as events,
 * taken with SoapC_GetEvent; command numbers are those of TeldaTia.DeviceCommand.
 */
#include <dirent.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

enum { SET_FILE = 1, DELETE_ALL_FILES, CANCEL_TRANSMIT, SET_GUI_LOCK, REL_GUI_LOCK, GET_SPACE_INFO, TX_STATUS };

#define CHUNK (256 * 1024)
#define MAX_FRAMES 64

typedef struct Event {
	int command, rc, result;
	unsigned long long value1, value2;
	char id[256];
	struct Event *next;
} Event;

typedef struct {
	char addr[256];
	char id[256];
	char src[4096];
	char dst[8200];
	char playlist[256];		/* name given by PLAYLIST BEGIN, empty when none is open */
	FILE *list;				/* the files received since PLAYLIST BEGIN */
	pthread_mutex_t busy;	/* held by each request that starts, stops or waits for the copy */
	pthread_t thread;
	int copying;
	volatile int cancel;
} Frame;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Event *head, *tail;
static Frame frames[MAX_FRAMES];

static void push(int command, const char *id, int rc, int result, unsigned long long v1, unsigned long long v2)
{
	Event *e = calloc(1, sizeof(Event));
	e->command = command;
	e->rc = rc;
	e->result = result;
	e->value1 = v1;
	e->value2 = v2;
	snprintf(e->id, sizeof(e->id), "%s", id ? id : "");
	pthread_mutex_lock(&lock);
	if (tail) tail->next = e; else head = e;
	tail = e;
	pthread_mutex_unlock(&lock);
}

int SoapC_GetEvent(int *command, char *id, int idLen, int *rc, int *result, unsigned long long *value1, unsigned long long *value2)
{
	pthread_mutex_lock(&lock);
	Event *e = head;
	if (e) {
		head = e->next;
		if (!head) tail = NULL;
	}
	pthread_mutex_unlock(&lock);
	if (!e) return 0;
	*command = e->command;
	*rc = e->rc;
	*result = e->result;
	*value1 = e->value1;
	*value2 = e->value2;
	snprintf(id, idLen, "%s", e->id);
	free(e);
	return 1;
}

/* The frame's folder, or its sub-path; 0 when the frame can't be reached. */
static int frame_path(const char *addr, const char *sub, char *out, size_t len)
{
	const char *dir = getenv("FRAMES_DIR");
	struct stat st;
	if (!dir || !addr || !*addr || strchr(addr, '/')) return 0;
	snprintf(out, len, "%s/%s", dir, addr);
	if (stat(out, &st) != 0 || !S_ISDIR(st.st_mode)) return 0;
	if (sub) {
		size_t n = strlen(out);
		snprintf(out + n, len - n, "/%s", sub);
	}
	return 1;
}

static Frame *frame_of(const char *addr)
{
	Frame *f = NULL;
	int i;
	pthread_mutex_lock(&lock);
	for (i = 0; i < MAX_FRAMES && !f; i++)
		if (strcmp(frames[i].addr, addr) == 0) f = &frames[i];
	for (i = 0; i < MAX_FRAMES && !f; i++)
		if (!frames[i].addr[0]) {
			snprintf(frames[i].addr, sizeof(frames[i].addr), "%s", addr);
			pthread_mutex_init(&frames[i].busy, NULL);
			f = &frames[i];
		}
	pthread_mutex_unlock(&lock);
	return f;
}

static unsigned long long media_kb(const char *addr)
{
	char path[4096], file[8192];
	unsigned long long bytes = 0;
	struct stat st;
	struct dirent *d;
	DIR *dir;
	if (!frame_path(addr, "media", path, sizeof(path)) || !(dir = opendir(path))) return 0;
	while ((d = readdir(dir)) != NULL) {
		snprintf(file, sizeof(file), "%s/%s", path, d->d_name);
		if (stat(file, &st) == 0 && S_ISREG(st.st_mode)) bytes += st.st_size;
	}
	closedir(dir);
	return bytes / 1024;
}

static unsigned long long capacity_kb(void)
{
	const char *s = getenv("FRAME_CAPACITY_KB");
	return s && *s ? strtoull(s, NULL, 10) : 1048576ULL;
}

static unsigned long long free_kb(const char *addr)
{
	unsigned long long used = media_kb(addr), total = capacity_kb();
	return used < total ? total - used : 0;
}

static void join_copy(Frame *f)
{
	if (f->copying) {
		pthread_join(f->thread, NULL);
		f->copying = 0;
	}
}

static void *copy_thread(void *arg)
{
	Frame *f = arg;
	char *buf = malloc(CHUNK);
	unsigned long long done = 0;
	size_t n;
	int status = -1;
	FILE *in = fopen(f->src, "rb"), *out = in ? fopen(f->dst, "wb") : NULL;
	if (in && out) {
		status = 0;
		while ((n = fread(buf, 1, CHUNK, in)) > 0) {
			if (f->cancel) { status = 2; break; }
			if (fwrite(buf, 1, n, out) != n) { status = -1; break; }
			done += n;
			push(TX_STATUS, f->id, 0, 1, done, 0);
		}
	}
	if (in) fclose(in);
	if (out) fclose(out);
	free(buf);
	if (status != 0) {
		remove(f->dst);
	} else if (f->list) {
		const char *name = strrchr(f->dst, '/');
		fprintf(f->list, "%s\n", name + 1);
	}
	push(TX_STATUS, f->id, 0, status, done, 0);
	return NULL;
}

void SoapC_SetDownloadPort(int port)
{
	/* A real frame fetches the file from httpsvr on this port; the stand-in reads the local file. */
	(void)port;
}

static int playlist_command(Frame *f, const char *soapAddr, const char *cmd, const char *argdtr, int *result)
{
	char path[4096];
	if (strcmp(cmd, "PLAYLIST BEGIN") == 0) {
		join_copy(f);
		if (f->list) fclose(f->list);
		f->list = tmpfile();
		snprintf(f->playlist, sizeof(f->playlist), "%s", argdtr ? argdtr : "playlist.m3u");
		return 0;
	}
	if (strcmp(cmd, "PLAYLIST END") == 0) {
		char line[4096];
		FILE *out;
		join_copy(f);
		if (!f->list || !frame_path(soapAddr, "media", path, sizeof(path))) { *result = -1; return 0; }
		mkdir(path, 0777);
		strncat(path, "/", sizeof(path) - strlen(path) - 1);
		strncat(path, f->playlist, sizeof(path) - strlen(path) - 1);
		if ((out = fopen(path, "w")) != NULL) {
			rewind(f->list);
			while (fgets(line, sizeof(line), f->list)) fputs(line, out);
			fclose(out);
		} else
			*result = -1;
		fclose(f->list);
		f->list = NULL;
		f->playlist[0] = 0;
		return 0;
	}
	*result = -1;
	return 0;
}

int SoapC_SendCommand(const char *soapAddr, const char *cmd, const char *argdtr, int *result)
{
	char path[4096];
	Frame *f;
	int rc;
	*result = 0;
	if (!frame_path(soapAddr, NULL, path, sizeof(path)) || !(f = frame_of(soapAddr))) return -1;
	if (strcmp(cmd, "TRANSMIT BEGIN") == 0 || strcmp(cmd, "TRANSMIT END") == 0) return 0;
	pthread_mutex_lock(&f->busy);
	rc = playlist_command(f, soapAddr, cmd, argdtr, result);
	pthread_mutex_unlock(&f->busy);
	return rc;
}

int SoapC_RequestFileDownload(const char *id, const char *soapAddr, const char *filePath, unsigned long long fileLen, int fileType, const char *destFolder)
{
	char path[4096];
	const char *name = strrchr(filePath, '/');
	Frame *f;
	if (!frame_path(soapAddr, "media", path, sizeof(path)) || !(f = frame_of(soapAddr))) {
		push(SET_FILE, id, -1, 0, 0, 0);
		return 0;
	}
	pthread_mutex_lock(&f->busy);
	join_copy(f);
	if ((fileLen + 1023) / 1024 > free_kb(soapAddr)) {
		pthread_mutex_unlock(&f->busy);
		push(SET_FILE, id, 0, 3, 0, 0);					/* no room */
		return 0;
	}
	mkdir(path, 0777);
	snprintf(f->id, sizeof(f->id), "%s", id);
	snprintf(f->src, sizeof(f->src), "%s", filePath);
	snprintf(f->dst, sizeof(f->dst), "%s/%s", path, name ? name + 1 : filePath);
	f->cancel = 0;
	push(SET_FILE, id, 0, 0, 0, 0);
	f->copying = pthread_create(&f->thread, NULL, copy_thread, f) == 0;
	pthread_mutex_unlock(&f->busy);
	return 0;
}

int SoapC_DeleteAllFiles(const char *id, const char *soapAddr)
{
	char path[4096], file[8192];
	struct dirent *d;
	DIR *dir;
	if (!frame_path(soapAddr, "media", path, sizeof(path))) {
		push(DELETE_ALL_FILES, id, -1, 0, 0, 0);
		return 0;
	}
	if ((dir = opendir(path)) != NULL) {
		while ((d = readdir(dir)) != NULL) {
			snprintf(file, sizeof(file), "%s/%s", path, d->d_name);
			if (d->d_name[0] != '.') remove(file);
		}
		closedir(dir);
	}
	push(DELETE_ALL_FILES, id, 0, 0, 0, 0);
	return 0;
}

int SoapC_CancelTransmit(const char *id, const char *soapAddr)
{
	char path[4096];
	Frame *f;
	if (!frame_path(soapAddr, NULL, path, sizeof(path)) || !(f = frame_of(soapAddr))) {
		push(CANCEL_TRANSMIT, id, -1, 0, 0, 0);
		return 0;
	}
	/* The answer is queued before the copy's last status, so the queue is emptied first. */
	push(CANCEL_TRANSMIT, id, 0, 0, 0, 0);
	pthread_mutex_lock(&f->busy);
	f->cancel = 1;
	join_copy(f);
	if (f->list) {
		fclose(f->list);
		f->list = NULL;
	}
	pthread_mutex_unlock(&f->busy);
	return 0;
}

int SoapC_GetSpaceInfo(const char *id, const char *soapAddr)
{
	char path[4096];
	if (!frame_path(soapAddr, NULL, path, sizeof(path)))
		push(GET_SPACE_INFO, id, -1, 0, 0, 0);
	else
		push(GET_SPACE_INFO, id, 0, 0, capacity_kb(), free_kb(soapAddr));
	return 0;
}

int SoapC_SetGuiLock(const char *id, const char *soapAddr, int setlock)
{
	char path[4096];
	int rc = frame_path(soapAddr, NULL, path, sizeof(path)) ? 0 : -1;
	push(setlock ? SET_GUI_LOCK : REL_GUI_LOCK, id, rc, 0, 0, 0);
	return 0;
}

/* The value of name in the frame's properties file, empty when it is not set there. */
int SoapC_GetProperty(const char *id, const char *soapAddr, const char *name, unsigned char *value, int value_len, int *result)
{
	char path[4096], line[4096];
	size_t n = strlen(name);
	FILE *in;
	*result = 0;
	if (!frame_path(soapAddr, "properties", path, sizeof(path))) return -1;
	value[0] = 0;
	if (!(in = fopen(path, "r"))) return 0;
	while (fgets(line, sizeof(line), in)) {
		if (strncmp(line, name, n) == 0 && line[n] == '=') {
			line[strcspn(line, "\r\n")] = 0;
			snprintf((char *)value, value_len, "%s", line + n + 1);
		}
	}
	fclose(in);
	return 0;
}

int SoapC_SetProperty(const char *id, const char *soapAddr, const char *name, const char *value, int *result)
{
	char path[4096], tmp[4200], line[4096];
	size_t n = strlen(name);
	FILE *in, *out;
	*result = 0;
	if (!frame_path(soapAddr, "properties", path, sizeof(path))) return -1;
	snprintf(tmp, sizeof(tmp), "%s.tmp", path);
	if (!(out = fopen(tmp, "w"))) { *result = -1; return 0; }
	if ((in = fopen(path, "r")) != NULL) {
		while (fgets(line, sizeof(line), in))
			if (!(strncmp(line, name, n) == 0 && line[n] == '=')) fputs(line, out);
		fclose(in);
	}
	fprintf(out, "%s=%s\n", name, value);
	fclose(out);
	rename(tmp, path);
	return 0;
}
