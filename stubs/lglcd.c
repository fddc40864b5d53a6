/* Stand-in for the native LgLcd.dll, not the real library (see README.md): one connection, one
   160x43 LCD with four soft buttons. Answers are Win32 error numbers. */
#include <stdio.h>

typedef struct { int (*callback)(int, void *); void *context; } ConfigureContext;
typedef struct { int (*callback)(int, int, void *); void *context; } SoftbuttonsContext;
typedef struct { const char *appFriendlyName; int isPersistent, isAutostartable; ConfigureContext onConfigure; int connection; } ConnectContext;
typedef struct { int connection, index; SoftbuttonsContext onSoftbuttonsChanged; int device; } OpenContext;
typedef struct { int Width, Height, Bpp, NumSoftButtons; } DeviceDesc;
typedef struct { unsigned int Format; unsigned char pixels[6880]; } Bitmap;

static int started, handles, connection = -1, device = -1, buttons;
static char name[256];
static ConfigureContext configure;
static SoftbuttonsContext softbuttons;

#define UNLESS_OPEN(handle, current) if (handle < 0 || handle != current) return 87

int lgLcdInit(void) { started = 1; connection = device = -1; return 0; }
int lgLcdDeInit(void) { started = 0; connection = device = -1; return 0; }

int lgLcdConnect(ConnectContext *ctx)
{
    if (!started) return 1062;
    if (!ctx->appFriendlyName) return 87;
    snprintf(name, sizeof name, "%s", ctx->appFriendlyName);
    configure = ctx->onConfigure;
    ctx->connection = connection = ++handles;
    return 0;
}

int lgLcdDisconnect(int handle) { UNLESS_OPEN(handle, connection); connection = device = -1; return 0; }

int lgLcdEnumerate(int handle, int index, DeviceDesc *description)
{
    UNLESS_OPEN(handle, connection);
    if (index != 0) return 259;
    *description = (DeviceDesc){ 160, 43, 1, 4 };
    return 0;
}

int lgLcdOpen(OpenContext *ctx)
{
    UNLESS_OPEN(ctx->connection, connection);
    if (ctx->index != 0) return 87;
    softbuttons = ctx->onSoftbuttonsChanged;
    buttons = 0;
    ctx->device = device = ++handles;
    return 0;
}

int lgLcdClose(int handle) { UNLESS_OPEN(handle, device); device = -1; return 0; }

/* Soft buttons held down, Configure clicked. */
static void readInput(void)
{
    int mask = 0;
    FILE *file = fopen("lcd-buttons", "r");
    if (file) { fscanf(file, "%d", &mask); fclose(file); }
    if (mask != buttons)
    {
        buttons = mask;
        if (softbuttons.callback) softbuttons.callback(device, mask, softbuttons.context);
    }
    if (remove("lcd-configure") == 0 && configure.callback) configure.callback(connection, configure.context);
}

int lgLcdReadSoftButtons(int handle, int *out) { UNLESS_OPEN(handle, device); readInput(); *out = buttons; return 0; }

int lgLcdUpdateBitmap(int handle, const Bitmap *bitmap, unsigned int priority)
{
    UNLESS_OPEN(handle, device);
    if (bitmap->Format != 1) return 87;
    readInput();
    FILE *file = (priority & 0x7FFFFFFF) ? fopen("lcd.pgm", "wb") : NULL;
    if (file)
    {
        fprintf(file, "P5\n# %s\n160 43\n255\n", name);
        fwrite(bitmap->pixels, 1, sizeof bitmap->pixels, file);
        fclose(file);
    }
    return 0;
}
