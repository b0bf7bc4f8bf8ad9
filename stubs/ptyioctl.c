/*
 * Part of the virtual serial port driver stand-in (stubs/vserial.py), loaded with LD_PRELOAD into
 * the tool and its tests. Mono's SerialPort sets DTR and RTS through the modem-line ioctls, which
 * a pseudo-terminal refuses with ENOTTY, so Open fails on the stand-in's ports. This ioctl passes
 * every call on and turns ENOTTY into success for just those four requests, with no modem lines
 * set for TIOCMGET.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (next_ioctl == NULL)
        next_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = next_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY) {
        switch (request) {
        case TIOCMGET:
            *(int *)arg = 0;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
            return 0;
        }
    }
    return result;
}
