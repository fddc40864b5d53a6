/*
 * Initializes the library, connects with a configure callback, lists the LCDs that enumeration
 * reports, and opens one with a soft-button callback. For up to 50 frames it reads the buttons,
 * draws one box per button into a 160x43 bitmap and sends it synchronously. It stops early once
 * button 3 is down, then closes, disconnects and de-initializes in the reverse order of setup.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using static lcdcswrapper.LgLcd;

// A small applet: a box for each soft button, filled while it is down (see README.md).
static void Check(int result, [CallerArgumentExpression("result")] string call = "")
{
    if (result != 0)
    {
        // CallerArgumentExpression fills call with the argument's source text, such as
        // "lgLcdInit()", so the message names the failing call.
        Console.WriteLine(call + " answered " + result);
        Environment.Exit(1);
    }
}

Check(lgLcdInit());
var connect = new lgLcdConnectContext { appFriendlyName = "lcdcswrapper example" };
connect.onConfigure.configCallback = (connection, context) => { Console.WriteLine("Configure was clicked"); return 0; };
Check(lgLcdConnect(ref connect));
// Enumeration runs outside Check: its first nonzero result ends the list rather than the program.
for (int index = 0; lgLcdEnumerate(connect.connection, index, out lgLcdDeviceDesc lcd) == 0; index++)
    Console.WriteLine($"LCD {index}: {lcd.Width} x {lcd.Height}, {lcd.Bpp} bpp, {lcd.NumSoftButtons} soft buttons");
// The connection handle only exists once lgLcdConnect has filled it in.
var open = new lgLcdOpenContext { connection = connect.connection };
open.onSoftbuttonsChanged.softbuttonsChangedCallback = (device, buttons, context) => { Console.WriteLine("Soft buttons: " + buttons); return 0; };
Check(lgLcdOpen(ref open));
// 6880 is 160 * 43, one byte per pixel.
var bitmap = new lgLcdBitmap160x43x1 { hdr = { Format = LGLCD_BMP_FORMAT_160x43x1 }, pixels = new byte[6880] };
uint[] masks = { LGLCDBUTTON_BUTTON0, LGLCDBUTTON_BUTTON1, LGLCDBUTTON_BUTTON2, LGLCDBUTTON_BUTTON3 };
for (int frame = 0; frame < 50; frame++)
{
    Check(lgLcdReadSoftButtons(open.device, out int buttons));
    // Box b spans x 40b+4 to 40b+35, y 6 to 36: its edge always, its inside while button b is down.
    for (int y = 0; y < 43; y++)
        for (int x = 0; x < 160; x++)
        {
            // x = 84 gives bx = 0, the left edge of box 2; x = 3 gives bx = -1.
            int bx = x % 40 - 4, by = y - 6;
            bool edge = bx == 0 || bx == 31 || by == 0 || by == 30;
            // The uint cast turns negative offsets into huge values, so a single comparison
            // rejects both sides.
            bool inBox = (uint)bx < 32 && (uint)by < 31;
            bitmap.pixels[y * 160 + x] = (byte)(inBox && (edge || (buttons & masks[x / 40]) != 0) ? 255 : 0);
        }
    Check(lgLcdUpdateBitmap(open.device, ref bitmap, LGLCD_SYNC_UPDATE(LGLCD_PRIORITY_NORMAL)));
    // The frame showing button 3 is sent before the loop stops.
    if ((buttons & LGLCDBUTTON_BUTTON3) != 0)
        break;
    Thread.Sleep(100);
}
Check(lgLcdClose(open.device));
Check(lgLcdDisconnect(connect.connection));
Check(lgLcdDeInit());
// Keeps the callbacks referenced until here.
GC.KeepAlive((connect, open));
