/*
 * Stand-in part: modem-line shim for the device stand-in (not part of VALNEVIO).
 *
 * Mono's SerialPort.Open sets DTR and RTS with the ioctls TIOCMGET and TIOCMSET,
 * which a pseudo-terminal refuses ("Inappropriate ioctl for device"). Loaded with
 * LD_PRELOAD only when VALNEVIO runs on the stand-in, this answers those two calls
 * on a terminal as a serial port's modem lines would, and hands every other call
 * to the real ioctl. A pty also keeps 8 data bits and no parity whatever is asked,
 * which glibc's tcsetattr reports as "Invalid argument": on a pty that is let pass
 * (the stop bits and the odd flag that it keeps tell the stand-in the port format).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>
#include <unistd.h>

static int modem_lines = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL) && isatty(fd)) {
        if (request == TIOCMGET) {
            *(int *)arg = modem_lines;
            return 0;
        }
        if (request == TIOCMSET) {
            modem_lines = *(int *)arg;
            return 0;
        }
    }
    return result;
}

int tcsetattr(int fd, int actions, const struct termios *settings)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    struct stat st;
    int result;

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");

    result = real_tcsetattr(fd, actions, settings);
    /* Unix98 pty slaves have the major numbers 136 to 143 */
    if (result == -1 && errno == EINVAL && fstat(fd, &st) == 0 && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143)
        return 0;
    return result;
}
