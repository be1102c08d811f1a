/*
 * Tests DrawingForm through the script host. Each test builds an AppHost, registers forms in its
 * Items with Support.NewForm, and stores callbacks in Routines under keys made of a control's name
 * plus a resolved id. It then drives the form by showing and closing it, or by calling its
 * protected On... methods through Support.Raise. The checks read pixels from backBitmap or from a
 * DrawToBitmap capture, the log the routines fill, and the host's MainForm, CurrentForm and
 * IsExiting. The first test runs the program's own entry point, so all its work must happen inside
 * an Application.Idle handler that closes the form and so lets the loop end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class FormTests
{
    /// <summary>
    /// Pixels are compared as ARGB integers, because Color equality also compares names and a
    /// colour read back with GetPixel never equals a named colour such as Color.Red.
    /// </summary>
    static readonly int Red = Color.Red.ToArgb(), White = Color.White.ToArgb();

    /// <summary>
    /// A left-button press with one click at (x, y) and no wheel movement.
    /// </summary>
    static MouseEventArgs At(int x, int y) { return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0); }

    [Fact]
    public void StartShowsForm1DrawnOnLoadDrawsOnMouseAndEndsWhenClosed()
    {
        DrawingForm form = null;
        int background = 0, image = 0, pressed = 0, moved = 0;
        EventHandler idle = null;
        // The handler removes itself first so it runs on the first idle only, and by then the
        // entry point's loop is running with its form open as the last item of OpenForms.
        idle = delegate
        {
            Application.Idle -= idle;
            form = (DrawingForm)Application.OpenForms[Application.OpenForms.Count - 1];
            // Closing in finally ends the entry point's message loop even if a pixel read throws,
            // so the test cannot hang; the assertions run only after Invoke returns.
            try
            {
                // (5,5) is read as background and (110,120) as part of what was drawn on load; the
                // assertions only need each to differ from the background.
                background = form.backBitmap.GetPixel(5, 5).ToArgb();
                image = form.backBitmap.GetPixel(110, 120).ToArgb();
                // A press at (20,20) and a move to (60,30) are expected to paint at exactly those
                // points.
                Support.Raise(form, "OnMouseDown", At(20, 20));
                Support.Raise(form, "OnMouseMove", At(60, 30));
                pressed = form.backBitmap.GetPixel(20, 20).ToArgb();
                moved = form.backBitmap.GetPixel(60, 30).ToArgb();
            }
            finally { form.Close(); }
        };
        Application.Idle += idle;
        // Invoke blocks until the form closes, so the idle handler is the only place the open form
        // can be inspected.
        typeof(DrawingForm).Assembly.EntryPoint.Invoke(null, null);

        Assert.Equal(Support.Key("form1"), form.controlName);
        Assert.NotEqual(background, image);
        Assert.NotEqual(background, pressed);
        Assert.NotEqual(background, moved);
        Assert.False(form.Visible);
    }

    [Fact]
    public void FormsShowWithLoadRoutineFirstAndSecondFormHidesOnClose()
    {
        AppHost host = new AppHost();
        DrawingForm main = Support.NewForm(host, "main"), second = Support.NewForm(host, "second");
        List<string> log = new List<string>();
        // The log counts make hideOnClose false at the first close, when log.Count is 2, and true
        // at the second, when the load entry from the second ShowForm has made it 4.
        host.Routines[second.controlName + StringResolver.Resolve(-352252923)] = new AppHost.ActionCallback(delegate { log.Add("load " + second.Visible + " " + host.CurrentSender); });
        host.Routines[second.controlName + StringResolver.Resolve(-352252871)] = new AppHost.ActionCallback(delegate { log.Add("close"); second.hideOnClose = log.Count > 3; });

        // Showing main first makes it MainForm; second then becomes CurrentForm, and its load
        // routine sees it not yet visible and itself as CurrentSender.
        main.ShowForm();
        second.ShowForm();
        Assert.Same(main, host.MainForm);
        Assert.Same(second, host.CurrentForm);
        Assert.Equal("load False " + second.controlName, log[0]);

        // With hideOnClose false, closing a form that is not the main one is expected to hide it.
        second.Close();
        Assert.Equal("close", log[1]);
        Assert.False(second.Visible);
        // CloseIfHidden on the already hidden form must not run the close routine again, so the
        // log stays at two entries.
        second.CloseIfHidden();
        Assert.Equal(2, log.Count);

        // Showing again logs load as entry 2, so the second close writes entry 3 and sets
        // hideOnClose, which keeps the form visible.
        second.ShowForm();
        Assert.True(second.Visible);
        second.Close();
        Assert.Equal(new[] { "close" }, log.GetRange(3, 1));
        Assert.True(second.Visible);
        // Neither close of a non-main form may start termination.
        Assert.False(host.IsExiting);
        main.Dispose();
        second.Dispose();
    }

    [Fact]
    public void ClosingMainFormRunsItsCloseRoutineOnceAndEndsRun()
    {
        AppHost host = new AppHost();
        DrawingForm main = Support.NewForm(host, "main");
        int closes = 0;
        host.Routines[main.controlName + StringResolver.Resolve(-352252871)] = new AppHost.ActionCallback(delegate { closes++; });
        main.ShowForm();
        // The close is queued before Run starts the loop, so it happens inside it; Run returning
        // shows the loop ended, and closes being 1 shows the routine ran once although the close
        // went through Terminate.
        main.BeginInvoke(new MethodInvoker(main.Close));
        Application.Run(host.MainForm);
        Assert.Equal(1, closes);
        Assert.True(host.IsExiting);
    }

    [Fact]
    public void ClosingMainFormIsCancelledWhenCloseRoutineSetsHideOnClose()
    {
        AppHost host = new AppHost();
        DrawingForm main = Support.NewForm(host, "main");
        // Setting hideOnClose inside the close routine cancels closing the main form: it stays
        // visible and IsExiting stays false.
        host.Routines[main.controlName + StringResolver.Resolve(-352252871)] = new AppHost.ActionCallback(delegate { main.hideOnClose = true; });
        main.ShowForm();
        main.Close();
        Assert.True(main.Visible);
        Assert.False(host.IsExiting);
        main.Dispose();
    }

    [Fact]
    public void CanvasCallsDrawIntoBackBitmapAndSurviveRepaint()
    {
        DrawingForm form = Support.NewForm(new AppHost(), "canvas");
        Graphics g = form.canvasGraphics;
        // Setting BackColor is expected to refill the whole backBitmap at once.
        form.BackColor = Color.White;
        Assert.Equal(White, form.backBitmap.GetPixel(200, 200).ToArgb());
        Bitmap green = new Bitmap(4, 4);
        using (Graphics gg = Graphics.FromImage(green)) gg.Clear(Color.Lime);

        // Shapes drawn through canvasGraphics are expected to land in backBitmap: the filled
        // circle covers its centre (20,20) and the line from (0,40) to (100,40) covers (50,40).
        form.DrawCircle(g, 20, 20, 5, Color.Red, true);
        form.DrawShape(g, 0, 40, 100, 40, Color.Red, false, false);
        // With flags (true,false) only the edge at x=10 turns red and (20,60) stays white; with
        // (true,true) the centre (50,60) is red too.
        form.DrawShape(g, 10, 50, 30, 70, Color.Red, true, false);
        form.DrawShape(g, 40, 50, 60, 70, Color.Red, true, true);
        // Only some non-white pixel inside x 70–139, y 50–89 is required, so the text's exact
        // placement does not matter.
        form.DrawText(g, "WWW", 20, 70, 50, 140, 90, Color.Red);
        form.DrawBitmap(g, green, 100, 100);
        // The plain copy puts lime at (101,101); the scaled copy fills 110–150 by 100–140 and so
        // covers (130,120).
        form.DrawBitmapScaled(g, green, 110, 100, 150, 140);
        // The rows after the header give the triangle (0,150), (40,150), (0,190), which contains
        // (5,160).
        form.DrawPolygonFromGrid(g, new string[,] { { "x", "y" }, { "0", "150" }, { "40", "150" }, { "0", "190" } }, 1, 3, Color.Red, true);
        // The x list read from 0 and the y list read from 1 pair into (50,150), (90,150),
        // (50,190), which contains (55,160).
        form.DrawPolygonFromLists(g, new[] { "50", "90", "50" }, 0, new[] { "0", "150", "150", "190" }, 1, 3, Color.Red, true);

        Assert.Equal(Red, form.backBitmap.GetPixel(20, 20).ToArgb());
        Assert.Equal(Red, form.backBitmap.GetPixel(50, 40).ToArgb());
        Assert.Equal(Red, form.backBitmap.GetPixel(10, 60).ToArgb());
        Assert.Equal(White, form.backBitmap.GetPixel(20, 60).ToArgb());
        Assert.Equal(Red, form.backBitmap.GetPixel(50, 60).ToArgb());
        Assert.Contains(Enumerable(70, 140, 50, 90), p => form.backBitmap.GetPixel(p.X, p.Y).ToArgb() != White);
        Assert.Equal(Color.Lime.ToArgb(), form.backBitmap.GetPixel(101, 101).ToArgb());
        Assert.Equal(Color.Lime.ToArgb(), form.backBitmap.GetPixel(130, 120).ToArgb());
        Assert.Equal(Red, form.backBitmap.GetPixel(5, 160).ToArgb());
        Assert.Equal(Red, form.backBitmap.GetPixel(55, 160).ToArgb());

        // After Refresh the captured client area shows the red circle, so painting the form copies
        // what was drawn into backBitmap.
        Bitmap screen = new Bitmap(form.ClientSize.Width, form.ClientSize.Height);
        form.Refresh();
        form.DrawToBitmap(screen, new Rectangle(Point.Empty, screen.Size));
        Assert.Equal(Red, screen.GetPixel(20, 20).ToArgb());

        // Clearing ImageBitmap rebuilds backBitmap from the back colour, wiping the earlier
        // drawing.
        form.ImageBitmap = null;
        Assert.Equal(White, form.backBitmap.GetPixel(20, 20).ToArgb());
        // The 4x4 image is expected to cover (120,130), far outside its own size, so it is not
        // drawn at its own size from the origin.
        form.ImageBitmap = green;
        Assert.Equal(Color.Lime.ToArgb(), form.backBitmap.GetPixel(120, 130).ToArgb());
        form.BackColor = Color.Blue;
        Assert.Equal(Color.Blue.ToArgb(), form.backBitmap.GetPixel(230, 250).ToArgb());
        form.Dispose();
    }

    /// <summary>
    /// Yields every point with x1 &lt;= x &lt; x2 and y1 &lt;= y &lt; y2, one column at a time.
    /// </summary>
    static IEnumerable<Point> Enumerable(int x1, int x2, int y1, int y2)
    {
        for (int x = x1; x < x2; x++) for (int y = y1; y < y2; y++) yield return new Point(x, y);
    }

    [Fact]
    public void OverlayShowsOverCanvasExceptWhereTransparent()
    {
        AppHost host = new AppHost();
        DrawingForm form = Support.NewForm(host, "overlay");
        form.BackColor = Color.White;
        form.SetOverlayVisible(true);
        // Red covers the overlay's top-left 10x10 square; the capture shows it at (5,5) and the
        // white canvas at (50,50), where the overlay was not painted.
        form.overlayGraphics.FillRectangle(Brushes.Red, 0, 0, 10, 10);
        Bitmap screen = new Bitmap(form.ClientSize.Width, form.ClientSize.Height);
        form.DrawToBitmap(screen, new Rectangle(Point.Empty, screen.Size));
        Assert.Equal(Red, screen.GetPixel(5, 5).ToArgb());
        Assert.Equal(White, screen.GetPixel(50, 50).ToArgb());
        form.Dispose();
    }

    [Fact]
    public void FormMouseAndKeyEventsCallTheirRoutinesBothWaysOfBinding()
    {
        AppHost host = new AppHost();
        DrawingForm form = Support.NewForm(host, "events");
        List<string> log = new List<string>();
        // Two routines are found by the form's name plus an id when BindEventHandlers runs; the
        // two plain names are tied in only by AddRunTimeEvent.
        host.Routines[form.controlName + StringResolver.Resolve(-352252712)] = new AppHost.MouseEventCallback(delegate(string x, string y) { log.Add("down " + x + " " + y + " " + host.CurrentSender); });
        host.Routines[form.controlName + StringResolver.Resolve(-352252697)] = new AppHost.KeyEventCallback(delegate(string k) { log.Add("key " + k); });
        host.Routines["moved"] = new AppHost.MouseEventCallback(delegate(string x, string y) { log.Add("move " + x + " " + y); });
        host.Routines["up"] = new AppHost.MouseEventCallback(delegate(string x, string y) { log.Add("up " + x + " " + y); });
        form.BindEventHandlers();
        form.AddRunTimeEvent(StringResolver.Resolve(-352252050), "moved");
        form.AddRunTimeEvent(StringResolver.Resolve(-352252130), "up");

        Support.Raise(form, "OnMouseDown", At(3, 4));
        Support.Raise(form, "OnMouseMove", At(5, 6));
        Support.Raise(form, "OnMouseUp", At(7, 8));
        // Enter reaches the key routine as its key code, 13.
        Support.Raise(form, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        // Only the down routine logs CurrentSender, which is the form's name.
        Assert.Equal(new[] { "down 3 4 " + form.controlName, "move 5 6", "up 7 8", "key 13" }, log);

        // One more routine stored under this key makes the next BindEventHandlers throw, with a
        // message that joins two resolved texts around the form's name without its first
        // character.
        host.Routines[form.controlName + StringResolver.Resolve(-352252729)] = new AppHost.KeyEventCallback(delegate { });
        Exception e = Assert.Throws<Exception>(() => form.BindEventHandlers());
        Assert.Equal(StringResolver.Resolve(-352252777) + form.controlName.Remove(0, 1) + StringResolver.Resolve(-352252745), e.Message);
        form.Dispose();
    }

    [Fact]
    public void PanelCallsRoutinesBothWaysAndLabelOnlyNamesAndEnables()
    {
        AppHost host = new AppHost();
        ScriptPanel panel = new ScriptPanel(host);
        panel.ControlName = Support.Key("panel");
        List<string> log = new List<string>();
        host.Routines[panel.ControlName + StringResolver.Resolve(-352252712)] = new AppHost.MouseEventCallback(delegate(string x, string y) { log.Add("down " + x + " " + y + " " + host.CurrentSender); });
        host.Routines["up"] = new AppHost.MouseEventCallback(delegate(string x, string y) { log.Add("up " + x + " " + y); });
        // The panel is bound both ways like the form: by its own name plus an id, and by
        // AddRunTimeEvent with a plain routine name.
        panel.BindEventHandlers();
        panel.AddRunTimeEvent(StringResolver.Resolve(-352252130), "up");
        Support.Raise(panel, "OnMouseDown", At(1, 2));
        Support.Raise(panel, "OnMouseUp", At(3, 4));
        Assert.Equal(new[] { "down 1 2 " + panel.ControlName, "up 3 4" }, log);

        ScriptLabel label = new ScriptLabel(host);
        label.ControlName = Support.Key("label");
        // The label only reports its name and passes Enabled through; a run-time event that names
        // a routine absent from Routines is expected not to throw.
        Assert.Equal(label.ControlName, ((IEventBindable)label).GetName());
        ((IEnabledControl)label).Enabled = false;
        Assert.False(label.Enabled);
        ((IEventBindable)label).AddRunTimeEvent(StringResolver.Resolve(-352252034), "missing");
    }
}
