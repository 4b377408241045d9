/*
 * Stand-in for the kernel32 functions that DeviceCtrl.WinAPI declares, for running under Mono on
 * Linux. Mono maps kernel32.dll to the process's own symbols, so this library, loaded with
 * LD_PRELOAD, serves them: a file handle is a file descriptor, a thread handle (OpenThread) is
 * THREAD_HANDLE plus a slot that holds the thread's id, errno is the last error.
 * It also lets Mono's SerialPort open a pty: the modem-line ioctls that a pty refuses with ENOTTY
 * are answered here with all lines up.
 * Build: gcc -shared -fPIC -o libkernel32.so kernel32.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdarg.h>
#include <stdint.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define OPEN_EXISTING 3u
#define MAX_HANDLE 4096
#define THREAD_HANDLE 0x40000000

typedef struct
{
    uintptr_t Internal;
    uintptr_t InternalHigh;
    uint32_t Offset;
    uint32_t OffsetHigh;
    void *hEvent;
} OVERLAPPED;

/* Set by CancelSynchronousIo: a ReadFile waiting on the handle returns. */
static volatile int g_Cancel[MAX_HANDLE];
/* The thread waiting in ReadFile on each handle, and the thread of each thread handle's slot. */
static volatile pid_t g_Reader[MAX_HANDLE];
static volatile pid_t g_Thread[MAX_HANDLE];

static int valid(intptr_t h)
{
    if (h <= 0 || h >= MAX_HANDLE)
    {
        errno = EBADF;
        return 0;
    }
    return 1;
}

/* Only OPEN_EXISTING is served: the path is opened, never created. */
intptr_t CreateFile(const char *lpFileName, uint32_t dwDesiredAccess, uint32_t dwShareMode, void *lpSecurityAttributes,
                    uint32_t dwCreationDisposition, uint32_t dwFlagsAndAttributes, void *hTemplateFile)
{
    int flags = O_NOCTTY;
    if ((dwDesiredAccess & GENERIC_READ) && (dwDesiredAccess & GENERIC_WRITE))
        flags |= O_RDWR;
    else if (dwDesiredAccess & GENERIC_WRITE)
        flags |= O_WRONLY;
    else
        flags |= O_RDONLY;

    if (dwCreationDisposition != OPEN_EXISTING)
    {
        errno = EINVAL;
        return -1;
    }
    int fd = open(lpFileName, flags);
    if (fd >= MAX_HANDLE)
    {
        close(fd);
        errno = EMFILE;
        return -1;
    }
    if (fd > 0)
        g_Cancel[fd] = 0;
    return fd;
}

static int finish(OVERLAPPED *lpOverlapped, uint32_t *lpCount, ssize_t n)
{
    int err = errno;
    if (lpCount)
        *lpCount = n > 0 ? (uint32_t)n : 0;
    if (lpOverlapped)
    {
        lpOverlapped->Internal = n < 0 ? (uintptr_t)err : 0;
        lpOverlapped->InternalHigh = n > 0 ? (uintptr_t)n : 0;
    }
    errno = err;
    return n >= 0;
}

/* Waits until data arrives or CancelSynchronousIo is called for the waiting thread. */
int ReadFile(intptr_t hFile, void *lpBuffer, uint32_t nNumberOfBytesToRead, uint32_t *lpNumberOfBytesRead, OVERLAPPED *lpOverlapped)
{
    if (!valid(hFile))
        return finish(lpOverlapped, lpNumberOfBytesRead, -1);

    struct pollfd pfd = { (int)hFile, POLLIN, 0 };
    g_Cancel[hFile] = 0;
    g_Reader[hFile] = gettid();
    ssize_t n = -1;
    while (!g_Cancel[hFile])
    {
        int r = poll(&pfd, 1, 100);
        if (r < 0 && errno != EINTR)
            break;
        if (r > 0)
        {
            n = read((int)hFile, lpBuffer, nNumberOfBytesToRead);
            break;
        }
    }
    g_Reader[hFile] = 0;
    if (g_Cancel[hFile])
    {
        g_Cancel[hFile] = 0;
        errno = ECANCELED;
    }
    return finish(lpOverlapped, lpNumberOfBytesRead, n);
}

int WriteFile(intptr_t hFile, const void *lpBuffer, uint32_t nNumberOfBytesToWrite, uint32_t *lpNumberOfBytesWritten, OVERLAPPED *lpOverlapped)
{
    if (!valid(hFile))
        return finish(lpOverlapped, lpNumberOfBytesWritten, -1);

    ssize_t nDone = 0;
    while (nDone < (ssize_t)nNumberOfBytesToWrite)
    {
        ssize_t n = write((int)hFile, (const char *)lpBuffer + nDone, nNumberOfBytesToWrite - nDone);
        if (n < 0 && errno == EINTR)
            continue;
        if (n < 0)
            return finish(lpOverlapped, lpNumberOfBytesWritten, -1);
        nDone += n;
    }
    return finish(lpOverlapped, lpNumberOfBytesWritten, nDone);
}

/* Every call here completes before it returns, so the result is already in the OVERLAPPED. */
int GetOverlappedResult(intptr_t hFile, OVERLAPPED *lpOverlapped, uint32_t *lpNumberOfBytesTransferred, int bWait)
{
    *lpNumberOfBytesTransferred = (uint32_t)lpOverlapped->InternalHigh;
    errno = (int)lpOverlapped->Internal;
    return lpOverlapped->Internal == 0;
}

/* Synchronous handles have no pending asynchronous I/O to cancel. */
int CancelIo(intptr_t hFile)
{
    return valid(hFile);
}

uint32_t GetCurrentThreadId(void)
{
    return (uint32_t)gettid();
}

intptr_t OpenThread(uint32_t dwDesiredAccess, int bInheritHandle, uint32_t dwThreadId)
{
    for (int i = 1; i < MAX_HANDLE; i++)
    {
        if (__sync_bool_compare_and_swap(&g_Thread[i], 0, (pid_t)dwThreadId))
            return THREAD_HANDLE + i;
    }
    errno = EMFILE;
    return 0;
}

/* Releases the ReadFile that the handle's thread waits in; with none pending, nothing is done. */
int CancelSynchronousIo(intptr_t hThread)
{
    intptr_t i = hThread - THREAD_HANDLE;
    if (i <= 0 || i >= MAX_HANDLE || !g_Thread[i])
    {
        errno = EBADF;
        return 0;
    }
    for (int fd = 1; fd < MAX_HANDLE; fd++)
    {
        if (g_Reader[fd] == g_Thread[i])
        {
            g_Cancel[fd] = 1;
            return 1;
        }
    }
    errno = ENOENT;
    return 0;
}

int CloseHandle(intptr_t hObject)
{
    if (hObject > THREAD_HANDLE && hObject < THREAD_HANDLE + MAX_HANDLE)
    {
        g_Thread[hObject - THREAD_HANDLE] = 0;
        return 1;
    }
    if (!valid(hObject))
        return 0;
    g_Cancel[hObject] = 0;
    return close((int)hObject) == 0;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int r = real_ioctl(fd, request, arg);
    if (r < 0 && errno == ENOTTY)
    {
        if (request == TIOCMGET)
        {
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
            return 0;
        }
        if (request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
            return 0;
    }
    return r;
}
