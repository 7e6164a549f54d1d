/*
 * STAND-IN for the native SYSALIX USB adapter driver (libBasicSYSALIX.so), not the real driver.
 * It simulates one USB adapter (USB number 1, hex switch 0, name "SYSALIX-USB1") on a bus with one
 * converter, so that Jaldeto.BSysalixComs.SysalixAdapter and the data logger run without hardware.
 * Codes and struct layouts follow Jaldeto/BasicSYSALIX (SysalixEventCode, AcyclicRequest,
 * AcyclicResponse, AdapterInfo, SysalixTelegram).
 *
 * Selecting the adapter raises FIRMWARE_LOADING, READY_FOR_USE, SYSALIX_CONNECT and ADAPTER_LOGIN
 * from a thread of its own.
 *
 * Monitoring: every 20 ms the converter puts three telegrams on the bus, time stamps in ms of the
 * driver's clock, handed over in batches of the count set by BGDC_SetMonitoringCallbackMode:
 *   type 6, object 257: temperature, int16, 0.01 degC     2000 + 500 sin(2 pi t / 20 s)
 *   type 6, object 258: speed, int32, rpm                 1500 + 500 sin(2 pi t / 10 s)
 *   type 7, object 512: broadcast, 8 bytes
 *       offset 0 float  pressure, bar                     2.0 + 0.5 sin(2 pi t / 15 s)
 *       offset 4 int16  flow, 0.1 l/min                   1000 + 200 cos(2 pi t / 12 s)
 *       offset 6 uint16 supply voltage, 0.1 V             2300 + whole seconds mod 10
 *
 * Acyclic objects (control byte 0x01 reads, 0x02 writes; the answer echoes it with bit 6 set):
 *   object  sub  bytes
 *   0x0010  0    "CG21004711"  CG number (digits 3-4 "21": converter type in DataLoggerSetup.xml)
 *   0x0011  0    40 E2 01 00   electronic serial number 123456, uint32 little-endian
 *   0x0012  0    "SN-004711"   sensor serial number
 *   0x0020  0    E8 03         set point, writable (up to 32 bytes)
 *   0x0030  0    01 02 03 04   answered first with a 300 ms delay, then with its data
 *   0x0013  0    2A 00         answered at once, before BGDC_SendAcyclicRequest returns
 *   0x0031  0    -             never answered
 * Any other object: error response, control byte 0x85. Any other control byte: 0x81.
 */
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define SYSALIX_OK 0
#define SYSALIX_SYSTEM_ADAPTER_FIRMWARE_LOADING 0x101
#define SYSALIX_SYSTEM_ADAPTER_READY_FOR_USE 0x102
#define SYSALIX_SYSTEM_SYSALIX_CONNECT 0x103
#define SYSALIX_SYSTEM_ADAPTER_LOGIN 0x105
#define SYSALIX_ERROR_UNKNOWN_HEX_ADDRESS 0x301
#define SYSALIX_ERROR_UNKNOWN_USB_ADDRESS 0x302
#define SYSALIX_ERROR_OUT_OF_RANGE 0x308
#define SYSALIX_ERROR_ADAPTER_NOT_READY 0x30D

#define HEX 0
#define BROADCAST 0x07
#define USB_NO 1
#define HEX_PORT 0
#define MAX_BATCH 1000
#define DATA_SIZE 128

typedef struct { int sysalixEventCode; } SysalixEvent;
typedef struct { int token; } DriverStatus;
typedef struct { int usbNo; int hexPort; int type; char usbName[13]; } AdapterInfo;
typedef struct { uint32_t timeStamp; int type; int objectNo; int dataCount; uint8_t data[16]; } SysalixTelegram;
typedef struct { int type; int objectNo; int subNo; int controlByte; int dataCount; uint8_t data[DATA_SIZE]; } AcyclicRequest;
typedef struct { int error; int objectNo; int subNo; int controlByte; int delay; int dataCount; uint8_t data[DATA_SIZE]; } AcyclicResponse;

typedef void (*CallbackSysalixEvent)(void *obj, SysalixEvent *ev);
typedef void (*CallbackMonitor)(void *obj, int index, int count, SysalixTelegram *telegrams);
typedef void (*CallbackAcyclic)(void *obj, int index, AcyclicResponse *response);

typedef struct { int objectNo; int subNo; int length; uint8_t data[32]; } AcyclicObject;

static AcyclicObject objects[] = {
    { 0x0010, 0, 10, "CG21004711" },
    { 0x0011, 0, 4, { 0x40, 0xE2, 0x01, 0x00 } },
    { 0x0012, 0, 9, "SN-004711" },
    { 0x0020, 0, 2, { 0xE8, 0x03 } },
    { 0x0030, 0, 4, { 1, 2, 3, 4 } },
    { 0x0013, 0, 2, { 0x2A, 0x00 } },
};
#define OBJECT_COUNT (int)(sizeof(objects) / sizeof(objects[0]))
#define DELAYED_OBJECT 0x0030
#define SILENT_OBJECT 0x0031
#define QUICK_OBJECT 0x0013

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static CallbackSysalixEvent eventCallback;
static void *eventObject;
static struct timespec clockStart;
static volatile int loaded, ready, monitoring, busyThreads;
static int token = 31, acyclicAttempts, batchSize = 1;
static pthread_t monitorThread;
static CallbackMonitor monitorCallback;
static void *monitorObject;
static int monitorIndex;

static uint32_t clockMs(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (uint32_t)((now.tv_sec - clockStart.tv_sec) * 1000 + (now.tv_nsec - clockStart.tv_nsec) / 1000000);
}

static void raiseEvent(int code)
{
    SysalixEvent ev = { code };
    if (loaded && eventCallback)
        eventCallback(eventObject, &ev);
}

static void threadDone(void)
{
    pthread_mutex_lock(&lock);
    busyThreads--;
    pthread_mutex_unlock(&lock);
}

static int startThread(void *(*run)(void *), void *arg)
{
    pthread_t t;
    pthread_mutex_lock(&lock);
    busyThreads++;
    pthread_mutex_unlock(&lock);
    if (pthread_create(&t, NULL, run, arg) != 0) {
        threadDone();
        return -1;
    }
    pthread_detach(t);
    return 0;
}

int BGDC_DriverLoad(int version, int traceEnabled, const char *traceFile, CallbackSysalixEvent callback, void *obj)
{
    (void)version; (void)traceEnabled; (void)traceFile;
    eventCallback = callback;
    eventObject = obj;
    clock_gettime(CLOCK_MONOTONIC, &clockStart);
    loaded = 1;
    return SYSALIX_OK;
}

int BGDC_BasicSYSALIXVersion(char *version)
{
    strcpy(version, "0.9-sim");
    return SYSALIX_OK;
}

int BGDC_AdapterFirmwareVersion(int index, char *version)
{
    (void)index;
    strcpy(version, "SIM-2.1");
    return SYSALIX_OK;
}

int BGDC_ScanUSB(void)
{
    return 1;
}

int BGDC_ScanAdapter(int count, AdapterInfo *infos)
{
    if (count < 1)
        return SYSALIX_ERROR_OUT_OF_RANGE;
    memset(infos, 0, sizeof(AdapterInfo));
    infos[0].usbNo = USB_NO;
    infos[0].hexPort = HEX_PORT;
    infos[0].type = 2;
    strcpy(infos[0].usbName, "SYSALIX-USB1");
    return SYSALIX_OK;
}

static void *selectRun(void *arg)
{
    (void)arg;
    usleep(50000);
    raiseEvent(SYSALIX_SYSTEM_ADAPTER_FIRMWARE_LOADING);
    usleep(100000);
    ready = 1;
    raiseEvent(SYSALIX_SYSTEM_ADAPTER_READY_FOR_USE);
    usleep(20000);
    raiseEvent(SYSALIX_SYSTEM_SYSALIX_CONNECT);
    usleep(20000);
    raiseEvent(SYSALIX_SYSTEM_ADAPTER_LOGIN);
    threadDone();
    return NULL;
}

int BGDC_SelectAdapter(int index, int addressType, int address, int lockDisabled)
{
    (void)index; (void)lockDisabled;
    if (addressType == HEX && address != HEX_PORT)
        return SYSALIX_ERROR_UNKNOWN_HEX_ADDRESS;
    if (addressType != HEX && address != USB_NO)
        return SYSALIX_ERROR_UNKNOWN_USB_ADDRESS;
    ready = 0;
    startThread(selectRun, NULL);
    return SYSALIX_OK;
}

int BGDC_IsAdapterReadyForUse(int index)
{
    (void)index;
    return ready;
}

int BGDC_DriverStatus(int index, DriverStatus *status)
{
    (void)index;
    status->token = token;
    return SYSALIX_OK;
}

int BGDC_SetToken(int index, int newToken, int mode)
{
    (void)index; (void)mode;
    token = newToken;
    return SYSALIX_OK;
}

int BGDC_SetAcyclicParameter(int attempts)
{
    acyclicAttempts = attempts;
    return SYSALIX_OK;
}

int BGDC_RecordingStatus(int index)
{
    (void)index;
    return monitoring ? 2 : 0;
}

int BGDC_SetMonitoringCallbackMode(int index, int mode, int count)
{
    (void)index; (void)mode;
    batchSize = count < 1 ? 1 : count > MAX_BATCH ? MAX_BATCH : count;
    return SYSALIX_OK;
}

static void addTelegram(SysalixTelegram *t, uint32_t ms, int type, int objectNo, const void *data, int count)
{
    t->timeStamp = ms;
    t->type = type;
    t->objectNo = objectNo;
    t->dataCount = count;
    memcpy(t->data, data, count);
}

static void *monitorRun(void *arg)
{
    static SysalixTelegram batch[MAX_BATCH + 3];
    int n = 0;
    (void)arg;
    while (monitoring) {
        uint32_t ms = clockMs();
        double t = ms / 1000.0;
        int16_t temperature = (int16_t)lround(2000 + 500 * sin(2 * M_PI * t / 20));
        int32_t speed = (int32_t)lround(1500 + 500 * sin(2 * M_PI * t / 10));
        uint8_t bcast[8];
        float pressure = (float)(2.0 + 0.5 * sin(2 * M_PI * t / 15));
        int16_t flow = (int16_t)lround(1000 + 200 * cos(2 * M_PI * t / 12));
        uint16_t voltage = (uint16_t)(2300 + (ms / 1000) % 10);
        memcpy(bcast, &pressure, 4);
        memcpy(bcast + 4, &flow, 2);
        memcpy(bcast + 6, &voltage, 2);
        addTelegram(&batch[n++], ms, 6, 257, &temperature, 2);
        addTelegram(&batch[n++], ms, 6, 258, &speed, 4);
        addTelegram(&batch[n++], ms, 7, 512, bcast, 8);
        if (n >= batchSize) {
            if (monitoring && loaded)
                monitorCallback(monitorObject, monitorIndex, n, batch);
            n = 0;
        }
        usleep(20000);
    }
    return NULL;
}

int BGDC_StartMonitoring(int index, void **application, int gtsLogging, CallbackMonitor callback, void *obj)
{
    (void)application; (void)gtsLogging;
    if (!ready)
        return SYSALIX_ERROR_ADAPTER_NOT_READY;
    if (monitoring)
        return SYSALIX_OK;
    monitorCallback = callback;
    monitorObject = obj;
    monitorIndex = index;
    monitoring = 1;
    if (pthread_create(&monitorThread, NULL, monitorRun, NULL) != 0) {
        monitoring = 0;
        return SYSALIX_ERROR_ADAPTER_NOT_READY;
    }
    return SYSALIX_OK;
}

int BGDC_StopMonitoring(int index)
{
    (void)index;
    if (!monitoring)
        return SYSALIX_OK;
    monitoring = 0;
    pthread_join(monitorThread, NULL);
    return SYSALIX_OK;
}

int BGDC_ForceColdstart(int index)
{
    (void)index;
    return SYSALIX_OK;
}

typedef struct { int index; AcyclicRequest request; CallbackAcyclic callback; void *obj; } PendingRequest;
static PendingRequest pending[8];

static void answer(PendingRequest *p, AcyclicResponse *r)
{
    if (loaded)
        p->callback(p->obj, p->index, r);
}

static void *acyclicRun(void *arg)
{
    PendingRequest *p = &pending[(intptr_t)arg];
    AcyclicResponse r;
    AcyclicObject *o = NULL;
    int i;

    memset(&r, 0, sizeof(r));
    r.objectNo = p->request.objectNo;
    r.subNo = p->request.subNo;
    for (i = 0; i < OBJECT_COUNT; i++)
        if (objects[i].objectNo == p->request.objectNo && objects[i].subNo == p->request.subNo)
            o = &objects[i];

    if (p->request.objectNo != QUICK_OBJECT)
        usleep(30000);
    if (p->request.objectNo == SILENT_OBJECT) {
        threadDone();
        return NULL;
    }
    if (o == NULL || (p->request.controlByte != 0x01 && p->request.controlByte != 0x02)) {
        r.error = SYSALIX_ERROR_OUT_OF_RANGE;
        r.controlByte = o == NULL ? 0x85 : 0x81;
        answer(p, &r);
        threadDone();
        return NULL;
    }
    r.controlByte = p->request.controlByte | 0x40;
    if (o->objectNo == DELAYED_OBJECT) {
        r.delay = 300;
        answer(p, &r);
        usleep(300000);
        r.delay = 0;
    }
    pthread_mutex_lock(&lock);
    if (p->request.controlByte == 0x02 && p->request.dataCount <= (int)sizeof(o->data)) {
        memcpy(o->data, p->request.data, p->request.dataCount);
        o->length = p->request.dataCount;
    }
    r.dataCount = o->length;
    memcpy(r.data, o->data, o->length);
    pthread_mutex_unlock(&lock);
    answer(p, &r);
    threadDone();
    return NULL;
}

int BGDC_SendAcyclicRequest(int index, AcyclicRequest *request, CallbackAcyclic callback, void *obj)
{
    static int next;
    int slot;
    if (!ready)
        return SYSALIX_ERROR_ADAPTER_NOT_READY;
    if (request->type == BROADCAST)
        return SYSALIX_OK;
    slot = next++ % 8;
    pending[slot].index = index;
    pending[slot].request = *request;
    pending[slot].callback = callback;
    pending[slot].obj = obj;
    if (request->objectNo == QUICK_OBJECT) {
        pthread_mutex_lock(&lock);
        busyThreads++;
        pthread_mutex_unlock(&lock);
        acyclicRun((void *)(intptr_t)slot);
        return SYSALIX_OK;
    }
    return startThread(acyclicRun, (void *)(intptr_t)slot) == 0 ? SYSALIX_OK : SYSALIX_ERROR_ADAPTER_NOT_READY;
}

int BGDC_DriverUnload(void)
{
    BGDC_StopMonitoring(0);
    loaded = 0;
    while (busyThreads > 0)
        usleep(1000);
    ready = 0;
    token = 31;
    return SYSALIX_OK;
}

/* CRC_SYSALIX: CRC-16/CCITT, polynomial 0x1021, initial 0xFFFF. CRC_MODBUS: reflected 0xA001. */
uint16_t VRFY_CRC_CCITT16(int size, const uint8_t *buf, int crcType)
{
    uint16_t crc = 0xFFFF;
    int i, b;
    for (i = 0; i < size; i++) {
        if (crcType == 1) {
            crc ^= buf[i];
            for (b = 0; b < 8; b++)
                crc = (crc & 1) ? (crc >> 1) ^ 0xA001 : crc >> 1;
        } else {
            crc ^= (uint16_t)(buf[i] << 8);
            for (b = 0; b < 8; b++)
                crc = (crc & 0x8000) ? (uint16_t)((crc << 1) ^ 0x1021) : (uint16_t)(crc << 1);
        }
    }
    return crc;
}
