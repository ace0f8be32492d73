/* Stand-in for SiUSBXp.dll (Silicon Labs USBXpress, the USB link to the UPK300), with the entry
 * points Norberio.DevComm.CommMgr imports. Built as libSiUSBXp.so, which Mono loads for
 * [DllImport("SiUSBXp.dll")]. There is one device while the device stand-in holds its UDP port
 * 127.0.0.1:<port>, the port taken from the environment variable SIUSBXP_PORT (47300 if unset).
 * Each SI_Write is sent as one datagram and each datagram that comes back is returned by one
 * SI_Read. */
#include <errno.h>
#include <netinet/in.h>
#include <arpa/inet.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <unistd.h>

#define SI_SUCCESS 0x00
#define SI_DEVICE_NOT_FOUND 0xFF
#define SI_INVALID_HANDLE 0x01
#define SI_READ_ERROR 0x02
#define SI_WRITE_ERROR 0x04
#define SI_INVALID_PARAMETER 0x06
#define SI_FUNCTION_NOT_SUPPORTED 0x0a
#define SI_READ_TIMED_OUT 0x0d
#define SI_RETURN_SERIAL_NUMBER 0x00
#define SI_RETURN_DESCRIPTION 0x01
#define SI_RX_EMPTY 0x00
#define SI_RX_READY 0x02

/* Timeouts in ms, shared by all handles as in USBXpress; -1 (0xFFFFFFFF) waits forever. */
static int readTimeout = -1, writeTimeout = -1;

static int port(void)
{
    const char *s = getenv("SIUSBXP_PORT");
    return s && *s ? atoi(s) : 47300;
}

/* 127.0.0.1:p */
static struct sockaddr_in loopback(int p)
{
    struct sockaddr_in a;
    memset(&a, 0, sizeof a);
    a.sin_family = AF_INET;
    a.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    a.sin_port = htons(p);
    return a;
}

/* Handle is the socket descriptor plus one, so it is never 0. */
#define FD(h) ((int)(h) - 1)

/* The device is there while the stand-in holds its port: binding that port then fails. */
int SI_GetNumDevices(int *num)
{
    struct sockaddr_in a = loopback(port());
    int fd = socket(AF_INET, SOCK_DGRAM, 0);
    *num = fd >= 0 && bind(fd, (struct sockaddr *)&a, sizeof a) < 0 && errno == EADDRINUSE;
    if (fd >= 0) close(fd);
    return SI_SUCCESS;
}

int SI_GetProductString(int dev, char *str, int flags)
{
    if (dev != 0) return SI_DEVICE_NOT_FOUND;
    if (flags == SI_RETURN_SERIAL_NUMBER) sprintf(str, "UDP%d", port());
    else if (flags == SI_RETURN_DESCRIPTION) sprintf(str, "USBXpress over UDP 127.0.0.1:%d", port());
    else return SI_INVALID_PARAMETER;
    return SI_SUCCESS;
}

int SI_Open(int dev, unsigned int *handle)
{
    struct sockaddr_in a = loopback(0);
    int fd;
    if (dev != 0) return SI_DEVICE_NOT_FOUND;
    fd = socket(AF_INET, SOCK_DGRAM, 0);
    if (fd < 0 || bind(fd, (struct sockaddr *)&a, sizeof a) < 0) {
        if (fd >= 0) close(fd);
        return SI_DEVICE_NOT_FOUND;
    }
    *handle = fd + 1;
    return SI_SUCCESS;
}

int SI_Close(unsigned int h)
{
    return close(FD(h)) == 0 ? SI_SUCCESS : SI_INVALID_HANDLE;
}

int SI_Write(unsigned int h, const unsigned char *buf, int len, int *written, int overlapped)
{
    struct sockaddr_in a = loopback(port());
    *written = 0;
    if (sendto(FD(h), buf, len, 0, (struct sockaddr *)&a, sizeof a) != len)
        return errno == EBADF ? SI_INVALID_HANDLE : SI_WRITE_ERROR;
    *written = len;
    return SI_SUCCESS;
}

int SI_Read(unsigned int h, unsigned char *buf, int len, int *got, int overlapped)
{
    struct pollfd p = { FD(h), POLLIN, 0 };
    ssize_t n;
    *got = 0;
    n = poll(&p, 1, readTimeout);
    if (n == 0) return SI_READ_TIMED_OUT;
    if (n < 0 || (p.revents & POLLNVAL)) return SI_INVALID_HANDLE;
    n = recv(FD(h), buf, len, 0);
    if (n < 0) return SI_READ_ERROR;
    *got = (int)n;
    return SI_SUCCESS;
}

int SI_CheckRXQueue(unsigned int h, unsigned int *bytes, unsigned int *status)
{
    int n = 0;
    if (ioctl(FD(h), FIONREAD, &n) < 0) return SI_INVALID_HANDLE;
    *bytes = n;          /* size of the next queued datagram */
    *status = n > 0 ? SI_RX_READY : SI_RX_EMPTY;
    return SI_SUCCESS;
}

int SI_FlushBuffers(unsigned int h, unsigned char flushTx, unsigned char flushRx)
{
    unsigned char b;
    ssize_t r = 0;
    while (flushRx && (r = recv(FD(h), &b, 1, MSG_DONTWAIT)) >= 0) ;   /* a datagram at a time */
    return r < 0 && errno == EBADF ? SI_INVALID_HANDLE : SI_SUCCESS;  /* nothing is held to send */
}

int SI_SetTimeouts(int rd, int wr)
{
    readTimeout = rd;
    writeTimeout = wr;
    return SI_SUCCESS;
}

int SI_GetTimeouts(int *rd, int *wr)
{
    *rd = readTimeout;
    *wr = writeTimeout;
    return SI_SUCCESS;
}

/* Version of this stand-in: 1.0.0.0. */
int SI_GetDLLVersion(unsigned int *high, unsigned int *low)
{
    *high = 1 << 16;
    *low = 0;
    return SI_SUCCESS;
}

/* No driver lies beneath the stand-in. */
int SI_GetDriverVersion(unsigned int *high, unsigned int *low)
{
    *high = 0;
    *low = 0;
    return SI_FUNCTION_NOT_SUPPORTED;
}
