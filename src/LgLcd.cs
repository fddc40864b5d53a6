/*
 * Exposes the native LgLcd.dll functions, constants and structures to C# through P/Invoke, for
 * driving a 160x43 one-bit LCD. Connecting fills a connection handle, which the open context then
 * takes along with a device index. Opening fills a device handle, which the button, bitmap and
 * close calls take. Handles are plain ints, with -1 marking an invalid connection or device.
 */
using System.Runtime.InteropServices;

namespace lcdcswrapper
{
    public class LgLcd
    {
        #region DLL Imports

        [DllImport("LgLcd.dll")]
        public static extern int lgLcdInit();

        [DllImport("LgLcd.dll")]
        public static extern int lgLcdDeInit();

        [DllImport("LgLcd.dll")]
        public static extern int lgLcdConnect(ref lgLcdConnectContext ctx);

        [DllImport("LgLcd.dll")]
        public static extern int lgLcdDisconnect(int connection);

        [DllImport("LgLcd.dll")]
        public static extern int lgLcdEnumerate(int connection, int index,
                                out lgLcdDeviceDesc description);

        [DllImport("LgLcd.dll")]
        public static extern int lgLcdOpen(ref lgLcdOpenContext ctx);

        [DllImport("LgLcd.dll")]
        public static extern int lgLcdClose(int device);

        [DllImport("LgLcd.dll")]
        public static extern int lgLcdReadSoftButtons(int device, out int buttons);

        [DllImport("LgLcd.dll")]
        public static extern int lgLcdUpdateBitmap(int device, ref lgLcdBitmap160x43x1 bitmap, uint priority);
        #endregion DLL Imports

        public delegate int lgLcdOnConfigureCB(
                    int connection,
                    System.IntPtr pContext);

        public delegate int lgLcdOnSoftButtonsCB(
                    int device,
                    int dwButtons,
                    System.IntPtr pContext);

        /// <summary>
        /// Sets the top bit as a sync flag and keeps the level in the low bits; for example NORMAL
        /// (128, 0x80) becomes 0x80000080, while the async form returns 128 unchanged.
        /// </summary>
        public static uint LGLCD_SYNC_UPDATE(uint priority) { return 0x80000000 | priority; }

        public static uint LGLCD_ASYNC_UPDATE(uint priority) { return priority; }

        public static int LGLCD_INVALID_CONNECTION = -1;
        public static int LGLCD_INVALID_DEVICE = -1;

        // buttons checks
        public static uint LGLCDBUTTON_BUTTON0 = 0x00000001;
        /// <summary>
        /// Each button is one bit, so AND these with the value from lgLcdReadSoftButtons; for
        /// example, 0x5 means buttons 0 and 2 are down.
        /// </summary>
        public static uint LGLCDBUTTON_BUTTON1 = 0x00000002;
        public static uint LGLCDBUTTON_BUTTON2 = 0x00000004;
        public static uint LGLCDBUTTON_BUTTON3 = 0x00000008;

        // bitmap data
        public static uint LGLCD_BMP_FORMAT_160x43x1 = 0x00000001;
        public static uint LGLCD_BMP_WIDTH = 160;
        public static uint LGLCD_BMP_HEIGHT = 43;

        // device priorities
        public static uint LGLCD_PRIORITY_IDLE_NO_SHOW = 0;
        public static uint LGLCD_PRIORITY_BACKGROUND = 64;
        public static uint LGLCD_PRIORITY_NORMAL = 128;
        public static uint LGLCD_PRIORITY_ALERT = 255;

        //
        // structures
        //

        // configure structure
        public struct lgLcdConfigureContext
        {
            public lgLcdOnConfigureCB configCallback;
            public System.IntPtr configContext;
        }

        // connect structure
        public struct lgLcdConnectContext
        {
            public string appFriendlyName;
            public bool isPersistent;
            public bool isAutostartable;
            public lgLcdConfigureContext onConfigure;
            public int connection;
        }

        // softbuttons callback structure
        public struct lgLcdSoftbuttonsChangedContext
        {
            public lgLcdOnSoftButtonsCB softbuttonsChangedCallback;
            public System.IntPtr softbuttonsChangedContext;
        }

        // open device structure
        public struct lgLcdOpenContext
        {
            public int connection;     // lgLcdConnect() structure
            public int index;
            public lgLcdSoftbuttonsChangedContext onSoftbuttonsChanged;
            /// <summary>
            /// Filled by lgLcdOpen with the handle that the later device calls take.
            /// </summary>
            public int device;
        }

        // Device Description
        public struct lgLcdDeviceDesc
        {
            public int Width;
            public int Height;
            public int Bpp;
            public int NumSoftButtons;
        }

        //Bitmap Header
        public struct lgLcdBitmapHeader
        {
            public uint Format;
        }

        // LCD bitmaps
        public struct lgLcdBitmap160x43x1
        {
            public lgLcdBitmapHeader hdr;
            /// <summary>
            /// 160 × 43 = 6880, one byte per pixel, marshalled inline in the struct right after the
            /// header rather than as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6880)]
            public byte[] pixels;
        }
    }
}
