/* Stands in for the station's serial instruments: the digital SFA8 sensors (SF-06, SF-08, SF-12),
 * which answer polls, and the D6271 8-channel block, which pushes a frame every second.
 * It opens a pseudo-terminal, optionally links it as /dev/ttyUSB<n> (root) and speaks the frames
 * of CYVENIA.Communication SerialPort.cs and CYVENIA.Meteo.Service SFA8.cs / SF08.cs; all values
 * come from the arguments.
 *   device sfa8  [--link PATH] [--channel N] TYPE,ID,VALUE[,TEMP,ANGLEX,ANGLEY,COEF[,STATUS]]...
 *       TYPE 06|08|12, ID 1..9; answers "U ?<id>0" (MIN) and "U ?<id>1" (MAX)
 *   device d6271 [--link PATH] [--channel N] MV1 ... MV8 [TEMP]
 * Build: gcc -o stubs/device/device stubs/device/device.c -lm */
#define _XOPEN_SOURCE 600
#define _DEFAULT_SOURCE
#include <math.h>
#include <poll.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <fcntl.h>
#include <unistd.h>

static const char *link_path;
static int master, channel;

/* The same checks as CYVENIA.Communication Custom.CRC08: CRC-8/SMBUS (poly 0x07, init 0). */
static int crc08(const char *data, int count)
{
    int crc = 0;
    for (int i = 0; i < count; i++) {
        crc ^= (unsigned char)data[i];
        for (int bit = 0; bit < 8; bit++)
            crc = (crc & 0x80) ? ((crc << 1) ^ 0x07) & 0xFF : (crc << 1) & 0xFF;
    }
    return crc;
}

/* Device to PC: 0x20 payload C1 C2 0x0D [channel digit], Ci = '@' + nibble of the CRC-8. */
static void send_frame(const char *payload)
{
    char frame[128];
    int len = strlen(payload), crc = crc08(payload, len);
    int n = sprintf(frame, " %s%c%c\r", payload, '@' + (crc >> 4), '@' + (crc & 15));
    if (channel > 0)
        frame[n++] = '0' + channel;
    if (write(master, frame, n) < 0)
        perror("write");
}

static void quit(int sig)
{
    (void)sig;
    if (link_path)
        unlink(link_path);
    _exit(0);
}

int main(int argc, char **argv)
{
    if (argc < 3 || (strcmp(argv[1], "sfa8") && strcmp(argv[1], "d6271"))) {
        fprintf(stderr, "usage: %s sfa8|d6271 [--link PATH] [--channel N] values...\n", argv[0]);
        return 2;
    }
    int sfa8 = !strcmp(argv[1], "sfa8"), a = 2;
    for (; a + 1 < argc && !strncmp(argv[a], "--", 2); a += 2)
        if (!strcmp(argv[a], "--link"))
            link_path = argv[a + 1];
        else
            channel = atoi(argv[a + 1]);

    master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) || unlockpt(master)) {
        perror("posix_openpt");
        return 1;
    }
    /* The stand-in keeps the slave open (raw) so that nothing is echoed and reads never fail. */
    int slave = open(ptsname(master), O_RDWR | O_NOCTTY);
    struct termios tio;
    tcgetattr(slave, &tio);
    cfmakeraw(&tio);
    tcsetattr(slave, TCSANOW, &tio);
    if (link_path) {
        unlink(link_path);
        if (symlink(ptsname(master), link_path)) {
            perror(link_path);
            return 1;
        }
        signal(SIGINT, quit);
        signal(SIGTERM, quit);
    }
    printf("%s on %s%s%s\n", argv[1], ptsname(master), link_path ? " linked as " : "", link_path ? link_path : "");
    fflush(stdout);

    char in[256], payload[64];
    int got = 0;
    for (;;) {
        struct pollfd p = { master, POLLIN, 0 };
        if (poll(&p, 1, 1000) > 0) {
            char c;
            if (read(master, &c, 1) != 1)
                continue;
            if (c == ' ')
                got = 0;
            else if (c != '\r' && got < (int)sizeof in)
                in[got++] = c;
            /* PC to device: 0x55 0x20 '?' id '0'|'1' C1 C2 0x0D. */
            if (c != '\r' || !sfa8 || got != 5 || in[0] != '?'
                || crc08(in, 3) != ((in[3] & 15) << 4 | (in[4] & 15)))
                continue;
            for (int i = a; i < argc; i++) {
                int type, id, ax = 0, ay = 0, status = 0;
                double value, temp = 0, coef = 1;
                if (sscanf(argv[i], "%d,%d,%lf,%lf,%d,%d,%lf,%d", &type, &id, &value, &temp, &ax, &ay, &coef, &status) < 3
                    || id != in[1] - '0')
                    continue;
                int n = sprintf(payload, "%c%c%c%+06ld", type == 6 ? 0x3D : type == 12 ? 0x3A : 0x3B,
                                '0' + id, '0' + status, lround(value * 10));
                if (in[2] == '1')
                    sprintf(payload + n, "%+04ld%+03d%+03d%+06ld%04ld", lround(temp * 10), ax, ay,
                            lround(coef * 100), lround(fabs(value / coef) * 1000) % 10000);
                send_frame(payload);
            }
        } else if (!sfa8) {
            /* D6271 push: '3', SD state '0', one byte, 8 x 6-char mV (3 decimals), one byte, 3-char temperature.
               Bytes nobody has read since the last push are dropped, as on a line with no listener. */
            int n = sprintf(payload, "300"), waiting = 0;
            for (int k = 0; k < 8; k++)
                n += sprintf(payload + n, "%+06ld", lround((a + k < argc ? atof(argv[a + k]) : 0) * 1000));
            sprintf(payload + n, "0%+03ld", lround(a + 8 < argc ? atof(argv[a + 8]) : 20));
            if (ioctl(slave, FIONREAD, &waiting) == 0 && waiting > 0)
                tcflush(slave, TCIFLUSH);
            send_frame(payload);
        }
    }
}
