/* Stand-in for the modem control lines (DTR, RTS, ...) of a serial port on a pseudo-terminal pair
 * such as socat makes: a pty has none, so the TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC requests that
 * System.IO.Ports makes for DtrEnable/RtsEnable fail there with ENOTTY. Preloaded into the test host
 * (LD_PRELOAD), this keeps the lines in memory per descriptor where the device has none; every other
 * request, and these on a real port, go to the C library as they are. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int s_lines[4096];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *argument = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int rc = real_ioctl(fd, request, argument);
    if (rc < 0 && errno == ENOTTY && fd >= 0 && fd < 4096 && argument)
    {
        int *value = (int *)argument;
        switch (request)
        {
        case TIOCMGET: *value = s_lines[fd]; return 0;
        case TIOCMSET: s_lines[fd] = *value; return 0;
        case TIOCMBIS: s_lines[fd] |= *value; return 0;
        case TIOCMBIC: s_lines[fd] &= ~*value; return 0;
        }
    }
    return rc;
}
