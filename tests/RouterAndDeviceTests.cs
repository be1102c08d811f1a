/*
 * Tests EventRouter and the device classes. Source raises Fired with an object[] of itself and the
 * event name as sender, so routing can be checked without a form. Routines are stored in
 * host.Routines either under a plain name or under the key RoutineKey builds. The hot-key window
 * is driven by calling WndProc through reflection and the input panel by setting Enabled, with the
 * native calls observed through Support.NativeStderr.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InputPanel = Microsoft.WindowsCE.Forms.InputPanel;
using Message = Microsoft.WindowsCE.Forms.Message;
using Xunit;

public class RouterAndDeviceTests
{
    public sealed class Source
    {
        public event EventHandler Fired;
        public void Fire() { Fired(new object[] { this, "Fired" }, EventArgs.Empty); }
    }

    /// <summary>
    /// Joins sub, the same resolved text Support.Key puts first, and the event name lower-cased
    /// with AppHost.Culture.
    /// </summary>
    static string RoutineKey(string sub, string eventName)
    {
        return sub + StringResolver.Resolve(-352252159) + eventName.ToLower(AppHost.Culture);
    }

    /// <summary>Binds the source's Fired event, as a script does, to a routine named "routine".</summary>
    static EventRouter Bind(AppHost host, Source source, AppHost.ActionCallback routine)
    {
        EventRouter router = new EventRouter(host);
        // nameByControl supplies the name the routine later reads from CurrentSender.
        router.nameByControl[source] = "source";
        host.Routines["routine"] = routine;
        router.BindEvent(source, "source", "Fired", "routine");
        return router;
    }

    [Fact]
    public void BoundEventRunsItsRoutineWithTheSenderName()
    {
        AppHost host = new AppHost();
        Source source = new Source();
        string sender = null;
        EventRouter router = Bind(host, source, delegate { sender = host.CurrentSender; });
        source.Fire();
        Assert.Equal("source", sender);
        // Binding an event the source does not have is expected to throw.
        Assert.ThrowsAny<Exception>(() => router.BindEvent(source, "source", "Missing", "routine"));

        Source other = new Source();
        router.nameByControl[other] = "other";
        // BindAllEvents finds the routine only through the RoutineKey entry.
        host.Routines[RoutineKey("other", "Fired")] = host.Routines["routine"];
        router.BindAllEvents(other, "other");
        other.Fire();
        Assert.Equal("other", sender);
    }

    [Fact]
    public void EventRaisedOnAnotherThreadRunsOnTheScriptThread()
    {
        AppHost host = new AppHost();
        DrawingForm main = Support.NewForm(host, "main");
        Source source = new Source();
        Thread ranOn = null;
        Bind(host, source, delegate { ranOn = Thread.CurrentThread; });
        main.ShowForm();
        // The event fires on a worker thread but must run on ScriptThread, this test's thread;
        // DoEvents pumps the loop for up to 500 × 10 ms so the marshalled call can run.
        new Thread(source.Fire).Start();
        for (int i = 0; i < 500 && ranOn == null; i++) { Application.DoEvents(); Thread.Sleep(10); }
        main.Dispose();
        Assert.Same(host.ScriptThread, ranOn);
    }

    [Fact]
    public void ResolveControlFindsByNameOrPassesThrough()
    {
        AppHost host = new AppHost();
        DrawingForm form = Support.NewForm(host, "form");
        EventRouter router = new EventRouter(host);
        // A name in another case finds the item keyed Support.Key("form"), and a control passed in
        // comes back unchanged.
        Assert.Same(form, router.ResolveControl("FORM"));
        Assert.Same(form, router.ResolveControl(form));
        form.Dispose();
    }

    [Fact]
    public void HotKeysRegisterOnActivationAndRouteWmHotKey()
    {
        AppHost host = new AppHost();
        DrawingForm form = Support.NewForm(host, "form");
        HotKeyWindow window = null;
        string made = Support.NativeStderr(() => window = new HotKeyWindow(form, true, new[] { 37 }, false));
        // Construction is expected to release key 37 twice and then register it once, with MOD_WIN
        // 8, the window's handle, and 37 as the id.
        Assert.Equal("UnregisterFunc1 8 37\nUnregisterFunc1 8 37\nRegisterHotKey " + FormatPointer(window.Hwnd) + " 37 8 37\n", made);
        Assert.Contains("UnregisterFunc1 8 37\n", Support.NativeStderr(() => Support.Raise(form, "OnDeactivate", EventArgs.Empty)));
        Assert.Contains("RegisterHotKey", Support.NativeStderr(() => Support.Raise(form, "OnActivated", EventArgs.Empty)));

        EventRouter router = new EventRouter(host);
        router.nameByControl[window] = "keys";
        bool ran = false;
        host.Routines[RoutineKey("keys", StringResolver.Resolve(-352248545))] = new AppHost.ActionCallback(delegate { ran = host.CurrentSender == "keys"; });
        window.HotKeyPressed += router.RaiseEvent;
        // 0x0312 is WM_HOTKEY and WParam carries the id 37, which WndProc stores in hotKeyId
        // before raising HotKeyPressed.
        Message message = new Message { Msg = 0x0312, WParam = new IntPtr(37) };
        object[] args = { message };
        typeof(HotKeyWindow).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, args);
        Assert.Equal(37, window.hotKeyId);
        Assert.True(ran);
        form.Dispose();
    }

    /// <summary>
    /// Formats a handle as lowercase hex after 0x, as the native output is expected to show it.
    /// </summary>
    static string FormatPointer(IntPtr pointer) { return "0x" + pointer.ToInt64().ToString("x"); }

    [Fact]
    public void InputPanelChangeRaisesTheEventUntilDisposed()
    {
        DeviceControl device = new DeviceControl();
        // The private panel is read through reflection so the test can toggle it.
        InputPanel panel = (InputPanel)typeof(DeviceControl).GetField("inputPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(device);
        object[] sender = null;
        device.InputPanelChanged += delegate(object s, EventArgs e) { sender = (object[])s; };
        panel.Enabled = true;
        Assert.Equal(new object[] { device, StringResolver.Resolve(-352248846) }, sender);
        // Dispose detaches the handler, so a later change raises nothing.
        device.Dispose();
        sender = null;
        panel.Enabled = false;
        Assert.Null(sender);
    }
}
