/*
 * Stand-in for the Win32 calls Common makes through P/Invoke: kernel32's CreateFile, GetCommState,
 * SetCommState, ReadFile, WriteFile, CloseHandle, GetVolumeInformation and user32's
 * SetWindowDisplayAffinity (signatures as declared in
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
#include <string.h>
#include <sys/ioctl.h>
#include <sys/statvfs.h>
#include <termios.h>
#include <unistd.h>

typedef struct
{
    uint32_t DCBlength, BaudRate, Flags;
    uint16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits;
    char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define FIRST_BYTE_MS 1000
/* DCB.Flags bits (same positions as SerialPortWinTool.NativeMethods) */
#define F_PARITY (1u << 1)
#define F_OUTXCTSFLOW (1u << 2)
#define F_OUTX (1u << 8)
#define F_INX (1u << 9)
#define DTR_CONTROL(f) (((f) >> 4) & 3u)
#define RTS_CONTROL(f) (((f) >> 12) & 3u)

static int handle_fd(intptr_t h)
{
    return (h > 0 && h <= INT32_MAX && fcntl((int)h, F_GETFD) != -1) ? (int)h : -1;
}

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t disposition,
                    uint32_t flags, intptr_t templ)
{
    int mode = (access & GENERIC_READ) && (access & GENERIC_WRITE) ? O_RDWR : (access & GENERIC_WRITE) ? O_WRONLY : O_RDONLY;
    int fd = name ? open(name, mode | O_NOCTTY) : -1;
    if (fd == 0)
    {
        /* 0 is the managed side's "closed" value */
        fd = fcntl(0, F_DUPFD, 1);
        close(0);
    }
    if (fd < 0)
    {
        return -1;
    }
    if (share == 0 && isatty(fd) && ioctl(fd, TIOCEXCL) == -1)
    {
        close(fd);
        return -1;
    }
    return fd;
}

int CloseHandle(intptr_t h)
{
    int fd = handle_fd(h);
    if (fd < 0)
    {
        return 0;
    }
    if (isatty(fd))
    {
        ioctl(fd, TIOCNXCL);
    }
    return close(fd) == 0;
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
        return 0;
    }
    if (tcgetattr(fd, &t) == -1)
    {
        return 0;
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
        return 0;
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
        return 0;
    }
    if (tcgetattr(fd, &t) == -1)
    {
        return 0;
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
    /* reads never block in the driver; ReadFile waits with poll */
    t.c_cc[VMIN] = 0;
    t.c_cc[VTIME] = 0;
    if (tcsetattr(fd, TCSANOW, &t) == -1)
    {
        return 0;
    }
    if (!set_line(fd, TIOCM_DTR, DTR_CONTROL(dcb->Flags) == 1) || (RTS_CONTROL(dcb->Flags) != 2 && !set_line(fd, TIOCM_RTS, RTS_CONTROL(dcb->Flags) == 1)))
    {
        return 0;
    }
    return 1;
}

/* Waits for input on fd for at most ms: 1 ready, 0 timed out, -1 error. */
static int wait_input(int fd, int ms)
{
    struct pollfd p = { fd, POLLIN, 0 };
    int r;
    do
    {
        r = poll(&p, 1, ms);
    } while (r == -1 && errno == EINTR);
    return r;
}

/* As Win32 with the timeouts MAXDWORD/MAXDWORD/1000: waits up to a second for the first byte, then
   returns what has arrived. */
int ReadFile(intptr_t h, uint8_t *buf, uint32_t n, uint32_t *nread, void *overlapped)
{
    int fd = handle_fd(h);
    uint32_t got = 0;
    *nread = 0;
    if (fd < 0)
    {
        return 0;
    }
    while (got < n)
    {
        int r = wait_input(fd, got > 0 ? 0 : FIRST_BYTE_MS);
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
            *nread = got;
            return 0;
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
    *nread = got;
    return 1;
}

int WriteFile(intptr_t h, const uint8_t *buf, uint32_t n, uint32_t *written, void *overlapped)
{
    int fd = handle_fd(h);
    uint32_t done = 0;
    *written = 0;
    if (fd < 0)
    {
        return 0;
    }
    while (done < n)
    {
        ssize_t k = write(fd, buf + done, n - done);
        if (k < 0 && errno == EINTR)
        {
            continue;
        }
        if (k < 0)
        {
            *written = done;
            return 0;
        }
        done += (uint32_t)k;
    }
    if (isatty(fd))
    {
        tcdrain(fd);
    }
    *written = done;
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
        return 0;
    }
    if (((root[0] | 0x20) >= 'a' && (root[0] | 0x20) <= 'z') && root[1] == ':')
    {
        if ((root[0] | 0x20) != 'c' || (root[2] && root[2] != '\\' && root[2] != '/') || (root[2] && root[3]))
        {
            return 0;
        }
        path = "/";
    }
    if (statvfs(path, &st) == -1)
    {
        return 0;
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
    return 1;
}

/* user32: no window exists without a window handle; affinities are WDA_NONE, WDA_MONITOR and
   WDA_EXCLUDEFROMCAPTURE. */
uint32_t SetWindowDisplayAffinity(intptr_t hwnd, uint32_t affinity)
{
    if (hwnd == 0)
    {
        return 0;
    }
    if (affinity != 0 && affinity != 1 && affinity != 0x11)
    {
        return 0;
    }
    return 1;
}
