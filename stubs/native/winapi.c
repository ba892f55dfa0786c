/*
 * Stand-in for the Win32 calls Common makes through P/Invoke: kernel32's CreateFile, GetCommState,
 * SetCommState, BuildCommDCB, Get/SetCommTimeouts, ReadFile, WriteFile, SetupComm, CloseHandle,
 * GetLastError, GetVolumeInformation and user32's SetWindowDisplayAffinity (signatures as declared in
 * src/SerialPortWinApi.cs, src/UIFrame/Utils/HardDiskVal.cs and src/UIFrame/Utils/ScreenShotProtect.cs).
 * Done with POSIX calls: a handle is a file descriptor, a comm state is the tty's termios, a volume
 * serial comes from statvfs. Mono loads it through Common.dll.config (dllmap). Build:
 * gcc -shared -fPIC -O2 -o libwinapi.so winapi.c
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/ioctl.h>
#include <sys/statvfs.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

typedef struct
{
    uint32_t DCBlength, BaudRate, Flags;
    uint16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits;
    char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

typedef struct
{
    uint32_t ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant;
    uint32_t WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant;
} COMMTIMEOUTS;

#define MAXDWORD 0xFFFFFFFFu
#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define MAX_HANDLES 1024
/* DCB.Flags bits (same positions as SerialPortWinTool.NativeMethods) */
#define F_PARITY (1u << 1)
#define F_OUTXCTSFLOW (1u << 2)
#define F_OUTX (1u << 8)
#define F_INX (1u << 9)
#define DTR_CONTROL(f) (((f) >> 4) & 3u)
#define RTS_CONTROL(f) (((f) >> 12) & 3u)

static __thread uint32_t last_error;
/* A new handle returns what has arrived, waiting up to a second for the first byte. */
static const COMMTIMEOUTS default_timeouts = { MAXDWORD, MAXDWORD, 1000, 0, 0 };
static COMMTIMEOUTS timeouts[MAX_HANDLES];

static int fail(uint32_t code)
{
    last_error = code;
    return 0;
}

/* errno to the nearest Win32 error code */
static int fail_errno(void)
{
    switch (errno)
    {
    case ENOENT: case ENXIO: case ENODEV: return fail(2);   /* ERROR_FILE_NOT_FOUND */
    case ENOTDIR: return fail(3);                           /* ERROR_PATH_NOT_FOUND */
    case EACCES: case EPERM: return fail(5);                /* ERROR_ACCESS_DENIED */
    case EBADF: return fail(6);                             /* ERROR_INVALID_HANDLE */
    case EBUSY: return fail(32);                            /* ERROR_SHARING_VIOLATION */
    case EINVAL: return fail(87);                           /* ERROR_INVALID_PARAMETER */
    default: return fail(31);                               /* ERROR_GEN_FAILURE */
    }
}

static int handle_fd(intptr_t h)
{
    return (h > 0 && h < MAX_HANDLES && fcntl((int)h, F_GETFD) != -1) ? (int)h : -1;
}

uint32_t GetLastError(void)
{
    return last_error;
}

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t disposition,
                    uint32_t flags, intptr_t templ)
{
    int mode = (access & GENERIC_READ) && (access & GENERIC_WRITE) ? O_RDWR : (access & GENERIC_WRITE) ? O_WRONLY : O_RDONLY;
    int fd = name ? open(name, mode | O_NOCTTY) : (errno = ENOENT, -1);
    if (fd == 0)
    {
        /* 0 is the managed side's "closed" value */
        fd = fcntl(0, F_DUPFD, 1);
        close(0);
    }
    if (fd < 0 || fd >= MAX_HANDLES)
    {
        if (fd >= MAX_HANDLES)
        {
            close(fd);
            errno = EMFILE;
        }
        fail_errno();
        return -1;
    }
    if (share == 0 && isatty(fd) && ioctl(fd, TIOCEXCL) == -1)
    {
        fail_errno();
        close(fd);
        return -1;
    }
    timeouts[fd] = default_timeouts;
    last_error = 0;
    return fd;
}

int CloseHandle(intptr_t h)
{
    int fd = handle_fd(h);
    if (fd < 0)
    {
        return fail(6);
    }
    if (isatty(fd))
    {
        ioctl(fd, TIOCNXCL);
    }
    return close(fd) == 0 ? 1 : fail_errno();
}

int SetupComm(intptr_t h, int in_queue, int out_queue)
{
    /* The kernel sizes tty queues itself; only the handle is checked. */
    if (handle_fd(h) < 0)
    {
        return fail(6);
    }
    return in_queue < 0 || out_queue < 0 ? fail(87) : 1;
}

static const struct { uint32_t rate; speed_t speed; } speeds[] = {
    { 110, B110 }, { 300, B300 }, { 600, B600 }, { 1200, B1200 }, { 2400, B2400 }, { 4800, B4800 },
    { 9600, B9600 }, { 19200, B19200 }, { 38400, B38400 }, { 57600, B57600 },
    { 115200, B115200 }, { 230400, B230400 }, { 460800, B460800 }, { 921600, B921600 }
};

int GetCommState(intptr_t h, DCB *dcb)
{
    struct termios t;
    int fd = handle_fd(h), lines = 0;
    if (fd < 0)
    {
        return fail(6);
    }
    if (tcgetattr(fd, &t) == -1)
    {
        return fail_errno();
    }
    memset(dcb, 0, sizeof(DCB));
    dcb->DCBlength = sizeof(DCB);
    speed_t sp = cfgetospeed(&t);
    for (size_t i = 0; i < sizeof(speeds) / sizeof(speeds[0]); i++)
    {
        if (speeds[i].speed == sp)
        {
            dcb->BaudRate = speeds[i].rate;
        }
    }
    int lineok = ioctl(fd, TIOCMGET, &lines) == 0;
    dcb->Flags = 1u /* fBinary */ | ((t.c_iflag & INPCK) ? F_PARITY : 0) | ((t.c_cflag & CRTSCTS) ? F_OUTXCTSFLOW | (2u << 12) : 0)
        | ((t.c_iflag & IXON) ? F_OUTX : 0) | ((t.c_iflag & IXOFF) ? F_INX : 0)
        | (lineok && (lines & TIOCM_DTR) ? 1u << 4 : 0) | (lineok && (lines & TIOCM_RTS) && !(t.c_cflag & CRTSCTS) ? 1u << 12 : 0);
    switch (t.c_cflag & CSIZE)
    {
    case CS5: dcb->ByteSize = 5; break;
    case CS6: dcb->ByteSize = 6; break;
    case CS7: dcb->ByteSize = 7; break;
    default: dcb->ByteSize = 8; break;
    }
    if (t.c_cflag & PARENB)
    {
        int odd = (t.c_cflag & PARODD) != 0;
        dcb->Parity = (t.c_cflag & CMSPAR) ? (odd ? 3 : 4) : (odd ? 1 : 2);
    }
    /* TWOSTOPBITS, or ONE5STOPBITS for 5 data bits, as the UART sends it */
    dcb->StopBits = (t.c_cflag & CSTOPB) ? (dcb->ByteSize == 5 ? 1 : 2) : 0;
    dcb->XonChar = (char)t.c_cc[VSTART];
    dcb->XoffChar = (char)t.c_cc[VSTOP];
    dcb->XonLim = 2048;
    dcb->XoffLim = 512;
    last_error = 0;
    return 1;
}

/* Raises or drops a modem line; a tty without modem lines (a pty) has nothing to set. */
static int set_line(int fd, int line, int on)
{
    if (ioctl(fd, on ? TIOCMBIS : TIOCMBIC, &line) == 0 || errno == ENOTTY || errno == EINVAL)
    {
        return 1;
    }
    return 0;
}

int SetCommState(intptr_t h, DCB *dcb)
{
    struct termios t;
    int fd = handle_fd(h);
    speed_t sp = 0;
    if (fd < 0)
    {
        return fail(6);
    }
    for (size_t i = 0; i < sizeof(speeds) / sizeof(speeds[0]); i++)
    {
        if (speeds[i].rate == dcb->BaudRate)
        {
            sp = speeds[i].speed;
        }
    }
    /* Win32 rejects: unknown rates, sizes outside 5-8 here, 1.5 stop bits with 6-8 data bits, 2 with 5 */
    if (sp == 0 || dcb->ByteSize < 5 || dcb->ByteSize > 8 || dcb->Parity > 4 || dcb->StopBits > 2
        || (dcb->StopBits == 1 && dcb->ByteSize != 5) || (dcb->StopBits == 2 && dcb->ByteSize == 5))
    {
        return fail(87);
    }
    if (tcgetattr(fd, &t) == -1)
    {
        return fail_errno();
    }
    cfmakeraw(&t);
    cfsetispeed(&t, sp);
    cfsetospeed(&t, sp);
    static const tcflag_t sizes[] = { CS5, CS6, CS7, CS8 };
    t.c_cflag = (t.c_cflag & ~(CSIZE | PARENB | PARODD | CMSPAR | CSTOPB | CRTSCTS)) | CLOCAL | CREAD | sizes[dcb->ByteSize - 5];
    static const tcflag_t parities[] = { 0, PARENB | PARODD, PARENB, PARENB | PARODD | CMSPAR, PARENB | CMSPAR };
    t.c_cflag |= parities[dcb->Parity] | (dcb->StopBits ? CSTOPB : 0);
    if ((dcb->Flags & F_OUTXCTSFLOW) || RTS_CONTROL(dcb->Flags) == 2)
    {
        t.c_cflag |= CRTSCTS;
    }
    t.c_iflag &= ~(INPCK | IXON | IXOFF);
    t.c_iflag |= ((dcb->Flags & F_PARITY) ? INPCK : 0) | ((dcb->Flags & F_OUTX) ? IXON : 0) | ((dcb->Flags & F_INX) ? IXOFF : 0);
    if (dcb->XonChar || dcb->XoffChar)
    {
        t.c_cc[VSTART] = (cc_t)dcb->XonChar;
        t.c_cc[VSTOP] = (cc_t)dcb->XoffChar;
    }
    /* reads never block in the driver; ReadFile waits with poll by the handle's timeouts */
    t.c_cc[VMIN] = 0;
    t.c_cc[VTIME] = 0;
    if (tcsetattr(fd, TCSANOW, &t) == -1)
    {
        return fail_errno();
    }
    if (!set_line(fd, TIOCM_DTR, DTR_CONTROL(dcb->Flags) == 1) || (RTS_CONTROL(dcb->Flags) != 2 && !set_line(fd, TIOCM_RTS, RTS_CONTROL(dcb->Flags) == 1)))
    {
        return fail_errno();
    }
    last_error = 0;
    return 1;
}

/* "baud=9600 parity=N data=8 stop=1" or the older "9600,n,8,1" */
int BuildCommDCB(const char *def, DCB *dcb)
{
    char buf[128], *save = NULL, *tok;
    unsigned long baud = dcb->BaudRate, data = dcb->ByteSize;
    char parity = 0;
    double stop = -1;
    int n = 0;
    if (!def || strlen(def) >= sizeof(buf))
    {
        return fail(87);
    }
    strcpy(buf, def);
    if (!strchr(buf, '='))
    {
        for (tok = strtok_r(buf, ", :", &save); tok; tok = strtok_r(NULL, ", :", &save), n++)
        {
            if (n == 0) baud = strtoul(tok, NULL, 10);
            else if (n == 1) parity = tok[0];
            else if (n == 2) data = strtoul(tok, NULL, 10);
            else if (n == 3) stop = atof(tok);
        }
    }
    else
    {
        for (tok = strtok_r(buf, " ", &save); tok; tok = strtok_r(NULL, " ", &save))
        {
            char *v = strchr(tok, '=');
            if (!v) return fail(87);
            *v++ = 0;
            if (!strcasecmp(tok, "baud")) baud = strtoul(v, NULL, 10);
            else if (!strcasecmp(tok, "parity")) parity = v[0];
            else if (!strcasecmp(tok, "data")) data = strtoul(v, NULL, 10);
            else if (!strcasecmp(tok, "stop")) stop = atof(v);
            else if (strcasecmp(tok, "to") && strcasecmp(tok, "xon") && strcasecmp(tok, "odsr") && strcasecmp(tok, "octs")
                     && strcasecmp(tok, "dtr") && strcasecmp(tok, "rts") && strcasecmp(tok, "idsr")) return fail(87);
        }
    }
    const char *p = parity ? strchr("noems", parity | 0x20) : "n";
    if (!p || !*p || data < 4 || data > 8 || (stop != -1 && stop != 1 && stop != 1.5 && stop != 2))
    {
        return fail(87);
    }
    dcb->BaudRate = (uint32_t)baud;
    dcb->ByteSize = (uint8_t)data;
    if (parity)
    {
        dcb->Parity = (uint8_t)(p - "noems");
    }
    dcb->StopBits = stop == 2 ? 2 : stop == 1.5 ? 1 : 0;
    last_error = 0;
    return 1;
}

int GetCommTimeouts(intptr_t h, COMMTIMEOUTS *t)
{
    int fd = handle_fd(h);
    if (fd < 0)
    {
        return fail(6);
    }
    *t = timeouts[fd];
    return 1;
}

int SetCommTimeouts(intptr_t h, COMMTIMEOUTS *t)
{
    int fd = handle_fd(h);
    if (fd < 0)
    {
        return fail(6);
    }
    if (t->ReadIntervalTimeout == MAXDWORD && t->ReadTotalTimeoutMultiplier == MAXDWORD && t->ReadTotalTimeoutConstant == MAXDWORD)
    {
        return fail(87);
    }
    timeouts[fd] = *t;
    return 1;
}

static int64_t now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

/* Waits for fd to be ready for ev for at most ms (-1: no limit): 1 ready, 0 timed out, -1 error. */
static int wait_fd(int fd, short ev, int64_t ms)
{
    struct pollfd p = { fd, ev, 0 };
    int r;
    do
    {
        r = poll(&p, 1, ms < 0 ? -1 : ms > 0x7FFFFFFF ? 0x7FFFFFFF : (int)ms);
    } while (r == -1 && errno == EINTR);
    return r;
}

int ReadFile(intptr_t h, uint8_t *buf, uint32_t n, uint32_t *nread, void *overlapped)
{
    int fd = handle_fd(h);
    uint32_t got = 0;
    if (nread)
    {
        *nread = 0;
    }
    if (fd < 0)
    {
        return fail(6);
    }
    COMMTIMEOUTS t = timeouts[fd];
    /* Win32 timeout rules: MAXDWORD/0/0 returns at once with what has arrived; MAXDWORD/MAXDWORD/c
       waits up to c for the first byte; otherwise the total limit is multiplier*n+constant (0: none)
       and, once bytes came, the interval limit between bytes (0: none). */
    int immediate = t.ReadIntervalTimeout == MAXDWORD && t.ReadTotalTimeoutMultiplier == 0 && t.ReadTotalTimeoutConstant == 0;
    int first_only = t.ReadIntervalTimeout == MAXDWORD && t.ReadTotalTimeoutMultiplier == MAXDWORD;
    int64_t total = first_only ? t.ReadTotalTimeoutConstant : (int64_t)t.ReadTotalTimeoutMultiplier * n + t.ReadTotalTimeoutConstant;
    int64_t deadline = total ? now_ms() + total : -1;
    while (got < n)
    {
        int64_t wait = deadline < 0 ? -1 : deadline - now_ms();
        if (wait < 0 && deadline >= 0)
        {
            wait = 0;
        }
        if (immediate || (first_only && got > 0))
        {
            wait = 0;
        }
        else if (got > 0 && t.ReadIntervalTimeout && (wait < 0 || wait > t.ReadIntervalTimeout))
        {
            wait = t.ReadIntervalTimeout;
        }
        int r = wait_fd(fd, POLLIN, wait);
        if (r == 0)
        {
            break;
        }
        ssize_t k = r < 0 ? -1 : read(fd, buf + got, n - got);
        if (k < 0 && (errno == EAGAIN || errno == EINTR))
        {
            continue;
        }
        if (k < 0)
        {
            if (nread)
            {
                *nread = got;
            }
            return fail_errno();
        }
        if (k == 0)
        {
            if (!isatty(fd))
            {
                break;
            }
            continue;
        }
        got += (uint32_t)k;
    }
    if (nread)
    {
        *nread = got;
    }
    last_error = 0;
    return 1;
}

int WriteFile(intptr_t h, const uint8_t *buf, uint32_t n, uint32_t *written, void *overlapped)
{
    int fd = handle_fd(h);
    uint32_t done = 0;
    if (written)
    {
        *written = 0;
    }
    if (fd < 0)
    {
        return fail(6);
    }
    COMMTIMEOUTS t = timeouts[fd];
    int64_t total = (int64_t)t.WriteTotalTimeoutMultiplier * n + t.WriteTotalTimeoutConstant;
    int64_t deadline = total ? now_ms() + total : -1;
    while (done < n)
    {
        int64_t wait = deadline < 0 ? -1 : deadline - now_ms();
        int r = wait_fd(fd, POLLOUT, deadline >= 0 && wait < 0 ? 0 : wait);
        if (r == 0)
        {
            if (written)
            {
                *written = done;
            }
            return fail(1460); /* ERROR_TIMEOUT */
        }
        ssize_t k = r < 0 ? -1 : write(fd, buf + done, n - done);
        if (k < 0 && (errno == EAGAIN || errno == EINTR))
        {
            continue;
        }
        if (k < 0)
        {
            if (written)
            {
                *written = done;
            }
            return fail_errno();
        }
        done += (uint32_t)k;
    }
    if (isatty(fd))
    {
        tcdrain(fd);
    }
    if (written)
    {
        *written = done;
    }
    last_error = 0;
    return 1;
}

/* "C:\" is the root file system; another drive letter is a drive this machine lacks; any other
   name is a POSIX path whose file system is asked. Buffers and sizes as the caller declared them. */
int GetVolumeInformation(const char *root, char *vol_name, int vol_name_size, int32_t *serial, int max_component,
                         int fs_flags, char *fs_name, int fs_name_size)
{
    struct statvfs st;
    const char *path = root;
    if (!root)
    {
        return fail(3);
    }
    if (((root[0] | 0x20) >= 'a' && (root[0] | 0x20) <= 'z') && root[1] == ':')
    {
        if ((root[0] | 0x20) != 'c' || (root[2] && root[2] != '\\' && root[2] != '/') || (root[2] && root[3]))
        {
            return fail(3);
        }
        path = "/";
    }
    if (statvfs(path, &st) == -1)
    {
        return fail_errno();
    }
    if (serial)
    {
        uint64_t id = (uint64_t)st.f_fsid;
        *serial = (int32_t)(uint32_t)(id ^ (id >> 32));
    }
    if (vol_name && vol_name_size > 0)
    {
        vol_name[0] = 0;
    }
    if (fs_name && fs_name_size > 0)
    {
        fs_name[0] = 0;
    }
    last_error = 0;
    return 1;
}

/* user32: no window exists without a window handle; affinities are WDA_NONE, WDA_MONITOR and
   WDA_EXCLUDEFROMCAPTURE. */
uint32_t SetWindowDisplayAffinity(intptr_t hwnd, uint32_t affinity)
{
    if (hwnd == 0)
    {
        return fail(1400); /* ERROR_INVALID_WINDOW_HANDLE */
    }
    if (affinity != 0 && affinity != 1 && affinity != 0x11)
    {
        return fail(87);
    }
    last_error = 0;
    return 1;
}
