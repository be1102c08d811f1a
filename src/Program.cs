/*
 * Builds the script host and form1, stores form1 in host.Items and its routines in host.Routines
 * under keys made from the form's resolved name plus a resolved suffix, then binds the handlers,
 * shows the form and runs the message loop on host.MainForm.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The start, as a compiled script program makes it: the host, the helpers and form1 with its
/// routines, bound and shown.
/// </summary>
static class Program
{
    [STAThread]
    static void Main()
    {
        AppHost host = new AppHost();
        ScriptHelpers helpers = new ScriptHelpers(host);
        DrawingForm form1 = new DrawingForm(host);
        form1.controlName = StringResolver.Resolve(-352252159) + "form1";
        host.Items[form1.controlName] = form1;
        host.Routines[form1.controlName + StringResolver.Resolve(-352252923)] = new AppHost.ActionCallback(delegate
        {
            form1.DrawBitmap(form1.canvasGraphics, helpers.LoadBitmapResource("Logo.png"), 104, 117);
        });
        AppHost.MouseEventCallback draw = delegate(string X, string Y)
        {
            form1.DrawCircle(form1.canvasGraphics, int.Parse(X, AppHost.Culture), int.Parse(Y, AppHost.Culture), 2, Color.DarkGreen, true);
        };
        host.Routines[form1.controlName + StringResolver.Resolve(-352252712)] = draw;
        // Both keys share one draw delegate, so either event paints a dark green circle of size 2
        // at the point.
        host.Routines[form1.controlName + StringResolver.Resolve(-352252729)] = draw;
        form1.BindEventHandlers();
        form1.ShowForm();
        Application.Run(host.MainForm);
    }
}
