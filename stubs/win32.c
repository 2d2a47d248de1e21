/*
 * Stand-in for the Win32 calls of MemoryFile (src/TalbeTix.cs) under Mono, where there is no
 * kernel32.dll or advapi32.dll: SyriLio.exe.config maps both names to this library.
 * Only the functions MemoryFile calls, doing the work over open/fstat/mmap/lseek/ftruncate.
 */
#define _FILE_OFFSET_BITS 64
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <unistd.h>

typedef int BOOL;                               /* the 4-byte Win32 BOOL */
#define INVALID_HANDLE_VALUE ((struct handle *)-1)

/* a handle is a file or a mapping of one, and is never 0 */
struct handle { int fd; int mapping; int64_t size; };

/* the views that are mapped, so that UnmapViewOfFile knows their size */
static struct view { void *addr; size_t size; struct view *next; } *views;

static struct handle *new_handle(int fd, int mapping, int64_t size)
{
	struct handle *h = malloc(sizeof *h);
	if (h != NULL) {
		h->fd = fd;
		h->mapping = mapping;
		h->size = size;
	}
	return h;
}

static int valid(struct handle *h)
{
	return h != NULL && h != INVALID_HANDLE_VALUE;
}

/* opens an existing file for reading and writing */
struct handle *CreateFile(const char *name, uint32_t access, uint32_t share, void *sa,
	uint32_t disposition, uint32_t flags, void *template_file)
{
	int fd = open(name, O_RDWR);
	struct handle *h;
	if (fd < 0)
		return INVALID_HANDLE_VALUE;
	h = new_handle(fd, 0, 0);
	if (h == NULL) {
		close(fd);
		return INVALID_HANDLE_VALUE;
	}
	return h;
}

/* a read-write mapping of the file's current size; an empty file has none */
struct handle *CreateFileMapping(struct handle *file, void *sa, uint32_t protect,
	uint32_t size_high, uint32_t size_low, const char *name)
{
	struct stat st;
	if (!valid(file) || fstat(file->fd, &st) != 0 || st.st_size == 0)
		return NULL;
	return new_handle(file->fd, 1, st.st_size);
}

void *MapViewOfFile(struct handle *mapping, uint32_t access, uint32_t offset_high,
	uint32_t offset_low, uint32_t bytes)
{
	struct view *v;
	void *addr;
	if (!valid(mapping) || !mapping->mapping)
		return NULL;
	addr = mmap(NULL, (size_t)mapping->size, PROT_READ | PROT_WRITE, MAP_SHARED, mapping->fd, 0);
	if (addr == MAP_FAILED)
		return NULL;
	v = malloc(sizeof *v);
	if (v == NULL) {
		munmap(addr, (size_t)mapping->size);
		return NULL;
	}
	v->addr = addr;
	v->size = (size_t)mapping->size;
	v->next = views;
	views = v;
	return addr;
}

BOOL UnmapViewOfFile(void *addr)
{
	struct view **p, *v;
	for (p = &views; (v = *p) != NULL; p = &v->next) {
		if (v->addr == addr) {
			*p = v->next;
			munmap(v->addr, v->size);
			free(v);
			return 1;
		}
	}
	return 0;
}

BOOL CloseHandle(struct handle *h)
{
	if (!valid(h))
		return 0;
	if (!h->mapping)
		close(h->fd);
	free(h);
	return 1;
}

BOOL GetFileSizeEx(struct handle *file, int64_t *size)
{
	struct stat st;
	if (!valid(file) || fstat(file->fd, &st) != 0)
		return 0;
	*size = st.st_size;
	return 1;
}

/* FILE_BEGIN, FILE_CURRENT and FILE_END are SEEK_SET, SEEK_CUR and SEEK_END */
BOOL SetFilePointerEx(struct handle *file, int64_t distance, int64_t *new_pointer, uint32_t method)
{
	off_t pos;
	if (!valid(file))
		return 0;
	pos = lseek(file->fd, (off_t)distance, (int)method);
	if (pos < 0)
		return 0;
	if (new_pointer != NULL)
		*new_pointer = pos;
	return 1;
}

/* cuts or grows the file at its file pointer */
BOOL SetEndOfFile(struct handle *file)
{
	off_t pos;
	if (!valid(file) || (pos = lseek(file->fd, 0, SEEK_CUR)) < 0)
		return 0;
	return ftruncate(file->fd, pos) == 0;
}

/* advapi32: MemoryFile's security descriptor changes nothing here */
BOOL InitializeSecurityDescriptor(void *sd, uint32_t revision)
{
	return 1;
}

BOOL SetSecurityDescriptorDacl(void *sd, BOOL present, void *dacl, BOOL defaulted)
{
	return 1;
}
