using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The host that the script program creates and hands to each object: its items, its routines,
/// its forms and the settings they share.
/// </summary>
public sealed class AppHost
{
    public delegate void ActionCallback();
    public delegate void MouseEventCallback(string X, string Y);
    public delegate void KeyEventCallback(string KeyCode);

    public static System.Globalization.CultureInfo Culture = System.Globalization.CultureInfo.InvariantCulture;
    public System.Collections.Hashtable Items = new System.Collections.Hashtable();
    public System.Collections.Hashtable Routines = new System.Collections.Hashtable();
    public DrawingForm MainForm;
    public DrawingForm CurrentForm;
    public bool IsExiting = false;
    public string CurrentSender;
    public System.Threading.Thread ScriptThread = System.Threading.Thread.CurrentThread;
    public string BasePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
    public System.Text.Encoding TextEncoding = System.Text.Encoding.UTF8;
    public System.Collections.IComparer DefaultComparer;
    public System.Collections.IComparer TextComparer;
    public System.Collections.IComparer NumberComparer;
    public System.Drawing.Color TransparentColor;
    public System.Drawing.SolidBrush TransparentBrush;

    public AppHost()
    {
        TransparentColor = Color.FromArgb(255, 0, 255);
        TransparentBrush = new SolidBrush(TransparentColor);
    }

    /// <summary>
    /// Ends the program by closing the main form once the current message is done. HandleClosing
    /// calls this again while that close is under way; IsExiting makes the second call do nothing.
    /// </summary>
    public void Terminate()
    {
        if (IsExiting) return;
        IsExiting = true;
        if (MainForm != null && MainForm.IsHandleCreated) MainForm.BeginInvoke(new MethodInvoker(MainForm.Close));
    }
}

public interface IEventBindable
{
    string GetName();
    void AddRunTimeEvent(string EventName, string TargetFunction);
}

public interface IEnabledControl
{
    bool Enabled { get; set; }
}

public interface IImageHolder
{
}

public interface ITextControl
{
}
