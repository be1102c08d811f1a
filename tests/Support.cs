/*
 * Helpers shared by all test classes. The assembly attribute turns off parallel runs because
 * NativeStderr redirects a process-wide descriptor.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Support
{
    [DllImport("libc")] static extern int dup(int fd);
    [DllImport("libc")] static extern int dup2(int fd, int fd2);

    /// <summary>
    /// The item key the program uses: a resolved prefix followed by the name.
    /// </summary>
    public static string Key(string name) { return StringResolver.Resolve(-352252159) + name; }

    public static DrawingForm NewForm(AppHost host, string name)
    {
        DrawingForm form = new DrawingForm(host);
        form.controlName = Key(name);
        // Registering the form in Items lets lookups by name find it.
        host.Items[form.controlName] = form;
        return form;
    }

    /// <summary>Calls a protected On... method, as the system does when the event happens.</summary>
    public static void Raise(Control control, string method, EventArgs e)
    {
        control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
    }

    /// <summary>What native code writes to stderr while the action runs.</summary>
    public static string NativeStderr(Action action)
    {
        string path = Path.GetTempFileName();
        // Saves descriptor 2, points it at the temp file while the action runs, and restores it in
        // finally even if the action throws.
        int saved = dup(2);
        using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Write))
        {
            dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
            try { action(); }
            finally { dup2(saved, 2); }
        }
        // The file is read only after its stream has been closed.
        return File.ReadAllText(path);
    }
}
