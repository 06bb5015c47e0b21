/* Stand-in for two Windows facilities the code expects, loaded with LD_PRELOAD under Mono on Linux:
 * 1. Serial ports on a socat pty pair: tcsetattr counts EINVAL as success (a pty drops PARENB) and
 *    tcgetattr returns the settings last set on the fd; the modem-line ioctls (TIOCMGET/SET/BIS/BIC)
 *    succeed on a pty, and TIOCMGET reports DSR|CTS|CD. A terminal opened through open/open64 starts
 *    with an empty input queue, as a serial port does when it is opened (a pty keeps what was sent to it).
 * 2. Windows paths: every '\' in a path given to the file calls below becomes '/', so that
 *    "C:\Siemens Drive\x", "C:\Siemens Drive/x" and "C:/Siemens Drive/x" all name ./C:/Siemens Drive/x.
 * Build: gcc -shared -fPIC -o preload.so preload.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdarg.h>
#include <string.h>
#include <dirent.h>
#include <termios.h>
#include <unistd.h>
#include <sys/ioctl.h>
#include <sys/stat.h>

#define REAL(name) static __typeof__(name) *real; if (!real) real = dlsym(RTLD_NEXT, #name)
#define MAXFD 1024

static struct termios saved[MAXFD];
static char has_saved[MAXFD];

/* Copies p into buf with '\' turned into '/'; returns p itself when it has no '\'. */
static const char *fix(const char *p, char *buf)
{
    if (!p || !strchr(p, '\\') || strlen(p) >= PATH_MAX) return p;
    for (int i = 0; ; i++) { buf[i] = p[i] == '\\' ? '/' : p[i]; if (!p[i]) break; }
    return buf;
}

int tcsetattr(int fd, int act, const struct termios *t)
{
    REAL(tcsetattr);
    int r = real(fd, act, t);
    if (r != 0 && errno == EINVAL) r = 0;
    if (r == 0 && fd >= 0 && fd < MAXFD) { saved[fd] = *t; has_saved[fd] = 1; }
    return r;
}

int tcgetattr(int fd, struct termios *t)
{
    REAL(tcgetattr);
    if (fd >= 0 && fd < MAXFD && has_saved[fd]) { *t = saved[fd]; return 0; }
    return real(fd, t);
}

int close(int fd)
{
    REAL(close);
    if (fd >= 0 && fd < MAXFD) has_saved[fd] = 0;
    return real(fd);
}

int ioctl(int fd, unsigned long req, ...)
{
    REAL(ioctl);
    va_list ap; va_start(ap, req); void *arg = va_arg(ap, void *); va_end(ap);
    int r = real(fd, req, arg);
    if (r != 0 && (req == TIOCMGET || req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC)) {
        if (req == TIOCMGET) *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        r = 0;
    }
    return r;
}

static mode_t mode_arg(int flags, va_list ap)
{
    return (flags & (O_CREAT | O_TMPFILE)) ? va_arg(ap, mode_t) : 0;
}

/* A terminal starts with an empty input queue. */
static int flushed(int fd)
{
    if (fd >= 0 && isatty(fd)) tcflush(fd, TCIFLUSH);
    return fd;
}

int open(const char *p, int flags, ...)
{
    REAL(open); char b[PATH_MAX]; va_list ap; va_start(ap, flags); mode_t m = mode_arg(flags, ap); va_end(ap);
    return flushed(real(fix(p, b), flags, m));
}

int open64(const char *p, int flags, ...)
{
    REAL(open64); char b[PATH_MAX]; va_list ap; va_start(ap, flags); mode_t m = mode_arg(flags, ap); va_end(ap);
    return flushed(real(fix(p, b), flags, m));
}

#define WRAP1(ret, name, T2) ret name(const char *p, T2 a) { REAL(name); char b[PATH_MAX]; return real(fix(p, b), a); }
WRAP1(int, stat, struct stat *)
WRAP1(int, lstat, struct stat *)
WRAP1(int, stat64, struct stat64 *)
WRAP1(int, lstat64, struct stat64 *)
WRAP1(int, access, int)
WRAP1(int, mkdir, mode_t)
WRAP1(int, chmod, mode_t)

int rmdir(const char *p) { REAL(rmdir); char b[PATH_MAX]; return real(fix(p, b)); }
int unlink(const char *p) { REAL(unlink); char b[PATH_MAX]; return real(fix(p, b)); }
DIR *opendir(const char *p) { REAL(opendir); char b[PATH_MAX]; return real(fix(p, b)); }

int rename(const char *a, const char *c)
{
    REAL(rename); char b1[PATH_MAX], b2[PATH_MAX];
    return real(fix(a, b1), fix(c, b2));
}
