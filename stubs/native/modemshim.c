/*
 * Stand-in for a real serial port's modem lines, loaded with LD_PRELOAD: a pty has no modem lines, so
 * the kernel refuses TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC on it, and Mono's SerialPort fails to open it.
 * This wraps ioctl: when the kernel refuses one of those four on a pty, the lines are kept here per
 * device instead (DTR/RTS as last set, CTS/DSR/CD up as with a connected peer). All else goes to libc.
 * Build: gcc -shared -fPIC -O2 -o libmodemshim.so modemshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

static struct { dev_t dev; int bits; } lines[64];

static int *pty_lines(int fd)
{
    struct stat st;
    /* Unix98 pty slaves have majors 136-143; /dev/ptmx is 5:2 */
    if (fstat(fd, &st) == -1 || !S_ISCHR(st.st_mode)
        || !((major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143) || st.st_rdev == makedev(5, 2)))
    {
        return 0;
    }
    for (int i = 0; i < 64; i++)
    {
        if (lines[i].dev == st.st_rdev || lines[i].dev == 0)
        {
            if (lines[i].dev == 0)
            {
                lines[i].dev = st.st_rdev;
                lines[i].bits = TIOCM_DTR | TIOCM_RTS;
            }
            return &lines[i].bits;
        }
    }
    return 0;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
    {
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    }
    int saved = errno;
    int r = real_ioctl(fd, request, arg);
    int *bits;
    if (r == -1 && (errno == ENOTTY || errno == EINVAL) && arg
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
        && (bits = pty_lines(fd)))
    {
        int v = *(int *)arg & (TIOCM_DTR | TIOCM_RTS);
        if (request == TIOCMGET)
        {
            *(int *)arg = *bits | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        }
        else
        {
            *bits = request == TIOCMSET ? v : request == TIOCMBIS ? (*bits | v) : (*bits & ~v);
        }
        errno = saved;
        return 0;
    }
    return r;
}
