/*
 * Stand-in for the watchdog board's driver DLL (WdInterface.dll), which is a Windows device
 * driver that cannot be had. Mono loads this library for "WdInterface.dll". It keeps the board's
 * state in memory (configuration, started watch threads, output bits) and appends one line per
 * call to the file named by $WDINTERFACE_LOG (nothing is logged when it is unset).
 * The board's input lines (bit 0 COR, bit 6 ignition) are the number in the file named by
 * $WDINTERFACE_INPUT (decimal or 0x hex), read on each status call; 0 when unset or absent.
 * A status call reads back the output bits with the input bits over them.
 * Build: gcc -shared -fPIC -o libWdInterface.so wdinterface.c
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <stdbool.h>
#include <pthread.h>

#pragma pack(push, 1)
typedef struct {
    uint16_t MaxTime, MinTime, RstHold, EnableThreadMask, MaxOutHoldTime1, MaxOutHoldTime2;
} WD_CONFIG;

typedef struct {
    WD_CONFIG Cfg;
    uint8_t nReboots;
    uint16_t CfgWaitTmr;
    uint16_t Elapsed[16];
    uint8_t State;
    uint8_t ResetStatus;
    uint8_t IO;
    uint8_t Extra[200];
} WD_STATUS;
#pragma pack(pop)

enum { WD_RESET, WD_WAITING, WD_RUNNING };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static WD_CONFIG config;
static uint16_t threadMask;
static uint8_t outputBits;

static uint8_t readInputs(void)
{
    const char *path = getenv("WDINTERFACE_INPUT");
    FILE *f = path ? fopen(path, "r") : NULL;
    char text[32] = "";
    if (!f)
        return 0;
    if (!fgets(text, sizeof text, f))
        text[0] = 0;
    fclose(f);
    return (uint8_t)strtol(text, NULL, 0);
}

static void logCall(const char *fmt, ...)
{
    const char *path = getenv("WDINTERFACE_LOG");
    if (!path)
        return;
    FILE *f = fopen(path, "a");
    if (!f)
        return;
    va_list ap;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    fclose(f);
}

int Open(int *revInOut, int ct)
{
    logCall("Open %d %d", revInOut ? *revInOut : -1, ct);
    return 0;
}

bool Config(float maxTime, float minTime, float rstHold, float *maxOutTime)
{
    pthread_mutex_lock(&lock);
    config.MaxTime = (uint16_t)(maxTime * 500);
    config.MinTime = (uint16_t)(minTime * 500);
    config.RstHold = (uint16_t)(rstHold * 500);
    pthread_mutex_unlock(&lock);
    logCall("Config %g %g %g %g %g", maxTime, minTime, rstHold, maxOutTime[0], maxOutTime[1]);
    return true;
}

bool SetWdBits(uint8_t *bits)
{
    uint8_t inputs = readInputs();
    pthread_mutex_lock(&lock);
    /* Bits that an input drives now are not latched as outputs. */
    outputBits = *bits & ~inputs;
    pthread_mutex_unlock(&lock);
    logCall("SetWdBits %d", *bits);
    return true;
}

uint16_t ThreadStartWd(void)
{
    uint16_t id;
    pthread_mutex_lock(&lock);
    for (id = 0; id < 16 && (threadMask & (1u << id)); id++)
        ;
    if (id < 16)
        threadMask |= (uint16_t)(1u << id);
    pthread_mutex_unlock(&lock);
    logCall("ThreadStartWd %d", id);
    return id;
}

void ThreadStopWd(uint16_t id)
{
    pthread_mutex_lock(&lock);
    if (id < 16)
        threadMask &= (uint16_t)~(1u << id);
    pthread_mutex_unlock(&lock);
    logCall("ThreadStopWd %d", id);
}

bool ThreadKeepAliveWd(uint16_t id)
{
    pthread_mutex_lock(&lock);
    bool alive = id < 16 && (threadMask & (1u << id));
    pthread_mutex_unlock(&lock);
    logCall("ThreadKeepAliveWd %d %d", id, alive);
    return alive;
}

bool GetWdStatus(WD_STATUS *status)
{
    uint8_t inputs = readInputs();
    pthread_mutex_lock(&lock);
    memset(status, 0, sizeof(*status));
    status->Cfg = config;
    status->Cfg.EnableThreadMask = threadMask;
    status->State = threadMask ? WD_RUNNING : WD_WAITING;
    status->IO = outputBits | inputs;
    pthread_mutex_unlock(&lock);
    logCall("GetWdStatus");
    return true;
}
