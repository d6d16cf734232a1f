/*
 * LD_PRELOAD stand-in for a serial port's modem lines. Mono's SerialPort reads and sets the
 * modem lines (RTS, DTR) with ioctl TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC, which a pty (the
 * stand-in for a serial port) refuses with ENOTTY. This shim keeps the line state per file
 * descriptor instead, and appends "seconds fd RTS DTR" to $MODEMSHIM_LOG whenever a line changes.
 * Build: gcc -shared -fPIC -o libmodemshim.so modemshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/ioctl.h>
#include <time.h>

#define MAX_FDS 4096
static int lines[MAX_FDS];

static void logLines(int fd)
{
    const char *path = getenv("MODEMSHIM_LOG");
    if (!path)
        return;
    FILE *f = fopen(path, "a");
    if (!f)
        return;
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    fprintf(f, "%ld.%03ld %d %d %d\n", (long)now.tv_sec, now.tv_nsec / 1000000, fd,
            (lines[fd] & TIOCM_RTS) != 0, (lines[fd] & TIOCM_DTR) != 0);
    fclose(f);
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    int result = real_ioctl(fd, request, arg);
    if (result == 0 || errno != ENOTTY || fd < 0 || fd >= MAX_FDS)
        return result;

    int *bits = (int *)arg;
    int before = lines[fd];
    switch (request) {
    case TIOCMGET: *bits = lines[fd]; break;
    case TIOCMSET: lines[fd] = *bits; break;
    case TIOCMBIS: lines[fd] |= *bits; break;
    case TIOCMBIC: lines[fd] &= ~*bits; break;
    default: return result;
    }
    if (lines[fd] != before)
        logLines(fd);
    errno = 0;
    return 0;
}
