/* Stand-in for the in-process kernel library xpi.dll (not the real product): exports
 * TdbXmlApi, TdbXmlRelease and TdbKernelVersion and relays each request over TCP, in
 * TRIPnet's framing, to the stand-in server on 127.0.0.1 at the port XPI_STANDIN_PORT names.
 * One connection, hence one server session, per process. */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int sock = -1;
static int version[4];

static int io(int out, char *p, size_t n)
{
    while (n > 0) {
        ssize_t k = out ? send(sock, p, n, MSG_NOSIGNAL) : recv(sock, p, n, 0);
        if (k <= 0) return -1;
        p += k;
        n -= (size_t)k;
    }
    return 0;
}

/* A frame: four bytes of length, little-endian, then the text. */
static int put(const char *text)
{
    size_t n = strlen(text);
    char head[4] = { (char)n, (char)(n >> 8), (char)(n >> 16), (char)(n >> 24) };
    return io(1, head, 4) || io(1, (char *)text, n) ? -1 : 0;
}

static char *get(void)
{
    unsigned char head[4];
    if (io(0, (char *)head, 4)) return NULL;
    size_t n = head[0] | head[1] << 8 | head[2] << 16 | (size_t)head[3] << 24;
    char *text = malloc(n + 1);
    if (text == NULL || io(0, text, n)) {
        free(text);
        return NULL;
    }
    text[n] = 0;
    return text;
}

static void drop(void)
{
    if (sock >= 0) close(sock);
    sock = -1;
}

/* Connects once and reads the kernel version from the server's HOST answer. */
static int connected(void)
{
    if (sock >= 0) return 1;
    const char *port = getenv("XPI_STANDIN_PORT");
    if (port == NULL) return 0;
    struct sockaddr_in addr = { .sin_family = AF_INET, .sin_port = htons((unsigned short)atoi(port)) };
    addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    sock = socket(AF_INET, SOCK_STREAM, 0);
    char *info = NULL;
    if (sock < 0 || connect(sock, (struct sockaddr *)&addr, sizeof addr) || put("<HOST/>") || !(info = get())) {
        drop();
        return 0;
    }
    char *v = strstr(info, "VERSION=\"");
    if (v) sscanf(v + 9, "%d.%d.%d.%d", &version[0], &version[1], &version[2], &version[3]);
    free(info);
    return 1;
}

int TdbXmlApi(const char *request, char **response)
{
    pthread_mutex_lock(&lock);
    char *reply = NULL;
    if (connected() && !put(request)) reply = get();
    /* No notification callback: the kernel lets every call go on. */
    while (reply && !strncmp(reply, "<NOTIFY", 7) && reply[7] && strchr(" >/", reply[7])) {
        free(reply);
        reply = put("<NOTIFY_RES>CONTINUE</NOTIFY_RES>") ? NULL : get();
    }
    if (reply == NULL) drop();
    pthread_mutex_unlock(&lock);
    *response = reply;
    return reply ? 0 : -2;
}

int TdbXmlRelease(char *response)
{
    free(response);
    return 0;
}

/* The low bit of the result says the version parts were filled. */
int TdbKernelVersion(int *vmaj, int *vmin, int *vsvc, int *reserved)
{
    pthread_mutex_lock(&lock);
    int ok = connected();
    *vmaj = version[0];
    *vmin = version[1];
    *vsvc = version[2];
    *reserved = version[3];
    pthread_mutex_unlock(&lock);
    return ok;
}
