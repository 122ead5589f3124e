/*
 * Stand-in helper for the Wi-Fi sensor board simulator (stubs/WifiBoardSimulator): an LD_PRELOAD shim.
 * Mono's SerialPort.Open reads and sets the modem lines (DTR/RTS) with the TIOCM* ioctls, which a
 * pseudo-terminal refuses ("Inappropriate ioctl for device"). This shim lets those ioctls succeed on a
 * pty (reading no lines set); every other ioctl, and the TIOCM* ones on real serial ports, go to the C library.
 * Build (from the repository root): mkdir -p stubs/WifiBoardSimulator/bin &&
 *   gcc -shared -fPIC -O2 -o stubs/WifiBoardSimulator/bin/ptyshim.so stubs/WifiBoardSimulator/ptyshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *) = 0;
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");

    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && (errno == ENOTTY || errno == EINVAL) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        return 0;
    }
    return rc;
}
