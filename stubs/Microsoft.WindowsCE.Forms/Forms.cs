// Stand-in for the Compact Framework's Microsoft.WindowsCE.Forms, which no registry serves: only the
// members the program calls. A MessageWindow gets a handle of its own, but no system here sends it
// messages; InputPanel's Enabled raises EnabledChanged as a tap on the input-panel button would.
namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public int Msg { get; set; }
        public System.IntPtr WParam { get; set; }
    }

    public class MessageWindow
    {
        static int windows;
        readonly System.IntPtr hwnd = new System.IntPtr(System.Threading.Interlocked.Increment(ref windows));

        public System.IntPtr Hwnd { get { return hwnd; } }

        protected virtual void WndProc(ref Message message) { }
    }

    public class InputPanel
    {
        bool enabled;

        public event System.EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value) return;
                enabled = value;
                if (EnabledChanged != null) EnabledChanged(this, System.EventArgs.Empty);
            }
        }
    }
}
