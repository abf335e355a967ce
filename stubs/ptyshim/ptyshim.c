/* Stands in for the modem lines (RTS, DTR, CTS...) of a serial port on a pseudo-terminal.
 * Mono's SerialPort sets and reads them with the TIOCM* ioctls, which a pty refuses
 * ("Inappropriate ioctl for device"); preloaded, this lets those calls succeed with no lines set.
 * Build: gcc -shared -fPIC -o stubs/ptyshim/ptyshim.so stubs/ptyshim/ptyshim.c -ldl
 * Use:   LD_PRELOAD=$PWD/stubs/ptyshim/ptyshim.so mono ... */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int r = real(fd, request, arg);
    if (r < 0 && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return r;
}
