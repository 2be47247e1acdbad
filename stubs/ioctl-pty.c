/*
 * Stand-in (substituto) das linhas de controle do modem que um pseudo-terminal não tem.
 * O SerialPort do Mono liga DTR e RTS ao abrir a porta, e o kernel responde a TIOCMGET
 * num pty com ENOTTY: Open falha com "Inappropriate ioctl for device". Posta com
 * LD_PRELOAD ao iniciar o mono, esta biblioteca faz TIOCMGET, TIOCMSET, TIOCMBIS e
 * TIOCMBIC que o kernel recusa (ENOTTY ou EINVAL) devolverem 0, as linhas guardadas em memória.
 * Compilada com gcc pelo projeto stubs/GarvizaDevice.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int linhas = 0;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    int *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, int *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret == -1 && (errno == ENOTTY || errno == EINVAL)) {
        switch (request) {
        case TIOCMGET: *arg = linhas; return 0;
        case TIOCMSET: linhas = *arg; return 0;
        case TIOCMBIS: linhas |= *arg; return 0;
        case TIOCMBIC: linhas &= ~*arg; return 0;
        }
    }
    return ret;
}
