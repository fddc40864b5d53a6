/*
 * Checks each LgLcd call with xunit facts. The constructor initializes the library and installs
 * callbacks that record their arguments into configured and changed. Their contexts 3 and 7 let a
 * test see that each context comes back unchanged. Tests set up input by writing lcd-configure or
 * lcd-buttons before a read, and check output by reading lcd.pgm after an update.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static lcdcswrapper.LgLcd;

// Each job of LgLcd as an applet calls it, through the stand-in in stubs/. The stand-in has one
// state and its files, so the tests stay in one class: xunit runs them one at a time.
public class LgLcdTests
{
    /// <summary>
    /// These are fields so that lgLcdConnect and lgLcdOpen fill in connection and device through
    /// ref, and the callbacks stay referenced.
    /// </summary>
    lgLcdConnectContext connect;
    lgLcdOpenContext open;
    (int, IntPtr) configured;
    (int, int, IntPtr) changed;

    /// <summary>
    /// xunit builds a new instance for each test, so every test starts after its own lgLcdInit.
    /// </summary>
    public LgLcdTests()
    {
        Assert.Equal(0, lgLcdInit());
        connect.appFriendlyName = "Tests";
        connect.onConfigure.configCallback = (connection, context) => { configured = (connection, context); return 0; };
        connect.onConfigure.configContext = 3;
        open.onSoftbuttonsChanged.softbuttonsChangedCallback = (device, buttons, context) => { changed = (device, buttons, context); return 0; };
        open.onSoftbuttonsChanged.softbuttonsChangedContext = 7;
    }

    /// <summary>
    /// Opening must follow connecting, because open.connection is copied from the handle that the
    /// connect call fills in.
    /// </summary>
    int Open()
    {
        Assert.Equal(0, lgLcdConnect(ref connect));
        open.connection = connect.connection;
        Assert.Equal(0, lgLcdOpen(ref open));
        return open.device;
    }

    [Fact]
    public void DeInitEndsWhatInitStarted()
    {
        Assert.Equal(0, lgLcdDeInit());
        // Once de-initialized, connecting answers 1062 instead of 0.
        Assert.Equal(1062, lgLcdConnect(ref connect));
    }

    [Fact]
    public void ConnectAndDisconnect()
    {
        Assert.Equal(0, lgLcdConnect(ref connect));
        Assert.Equal(0, lgLcdDisconnect(connect.connection));
    }

    [Fact]
    public void ConfigureCallback()
    {
        File.WriteAllText("lcd-configure", "");
        lgLcdReadSoftButtons(Open(), out _);
        // The configure callback is expected to have run during the read, with the live connection
        // and context 3.
        Assert.Equal((connect.connection, (IntPtr)3), configured);
    }

    [Fact]
    public void EnumerateUntilNoMoreItems()
    {
        Assert.Equal(0, lgLcdConnect(ref connect));
        Assert.Equal(0, lgLcdEnumerate(connect.connection, 0, out lgLcdDeviceDesc lcd));
        Assert.Equal((160, 43, 1, 4), (lcd.Width, lcd.Height, lcd.Bpp, lcd.NumSoftButtons));
        // Index 1 gives a nonzero result, so exactly one LCD is listed.
        Assert.Equal(259, lgLcdEnumerate(connect.connection, 1, out lcd));
    }

    [Fact]
    public void OpenAndClose()
    {
        Assert.Equal(0, lgLcdClose(Open()));
    }

    [Fact]
    public void ReadSoftButtons()
    {
        File.WriteAllText("lcd-buttons", "5");
        Assert.Equal(0, lgLcdReadSoftButtons(Open(), out int buttons));
        // The file's 5 is expected back as BUTTON0 | BUTTON2.
        Assert.Equal(LGLCDBUTTON_BUTTON0 | LGLCDBUTTON_BUTTON2, (uint)buttons);
    }

    [Fact]
    public void SoftButtonsCallback()
    {
        File.WriteAllText("lcd-buttons", "8");
        lgLcdReadSoftButtons(Open(), out _);
        // The callback gets the open device, the file's 8 and context 7.
        Assert.Equal((open.device, 8, (IntPtr)7), changed);
    }

    [Fact]
    public void UpdateBitmapShowsPixelsUnderFriendlyName()
    {
        var bitmap = new lgLcdBitmap160x43x1 { pixels = new byte[6880] };
        Random.Shared.NextBytes(bitmap.pixels);
        bitmap.hdr.Format = LGLCD_BMP_FORMAT_160x43x1;
        Assert.Equal(0, lgLcdUpdateBitmap(Open(), ref bitmap, LGLCD_SYNC_UPDATE(LGLCD_PRIORITY_NORMAL)));
        // The expected file is a binary PGM: P5, a comment line with the friendly name, width and
        // height, maximum 255, then the pixel bytes as given.
        Assert.Equal("P5\n# Tests\n160 43\n255\n"u8.ToArray().Concat(bitmap.pixels), File.ReadAllBytes("lcd.pgm"));
    }

    [Fact]
    public void SyncUpdateSetsTopBitAsyncLeavesPriority()
    {
        // Priority 128 (0x80) with the top bit set gives 0x80000080.
        Assert.Equal(0x80000080u, LGLCD_SYNC_UPDATE(128));
        Assert.Equal(LGLCD_PRIORITY_ALERT, LGLCD_ASYNC_UPDATE(LGLCD_PRIORITY_ALERT));
    }

    [Fact]
    public void PixelsShorterThan6880AreRefused()
    {
        var bitmap = new lgLcdBitmap160x43x1 { pixels = new byte[6879] };
        // 6879 bytes is one short of 160 * 43.
        Assert.Throws<ArgumentException>(() => lgLcdUpdateBitmap(Open(), ref bitmap, LGLCD_PRIORITY_NORMAL));
    }
}
