/*
 * Hosts script-driven Windows Forms controls. DrawingForm keeps an off-screen bitmap: its drawing
 * methods paint through a Graphics the caller passes in, then invalidate only the area they
 * touched, and OnPaint copies the bitmap, plus an optional color-keyed overlay, to the screen.
 * Script routines are delegates looked up by name in host.Routines, with keys built from a control
 * name plus a resolved suffix. Every handler stores its control name in host.CurrentSender before
 * calling the routine. EventRouter attaches one generic handler to any control's events by
 * reflection and moves calls from other threads onto the main form's thread. ScriptHelpers adds
 * file, sound, parsing, comparer and binary-stream helpers that resolve relative paths against
 * host.BasePath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

public sealed class DrawingForm : System.Windows.Forms.Form , IEventBindable , IImageHolder , ITextControl , IEnabledControl
{
    /// <summary>
    /// Draws into backBitmap. It is created in the constructor and released in Dispose, before the
    /// bitmap it draws on.
    /// </summary>
    public System.Drawing.Graphics canvasGraphics;
    public System.Windows.Forms.MainMenu mainMenu;
    public string controlName;
    /// <summary>
    /// Sized once from ClientSize in the constructor, after InitializeComponent has set the 240x266
    /// client area. None of the code shown resizes it.
    /// </summary>
    public System.Drawing.Bitmap backBitmap;
    /// <summary>
    /// Fixed at construction time. It is the target rectangle for ImageBitmap and for the overlay
    /// in OnPaint.
    /// </summary>
    public System.Drawing.Rectangle clientBounds;
    /// <summary>
    /// Set by ShowForm after the form has been shown.
    /// </summary>
    public bool isShown = false;
    /// <summary>
    /// Read by HandleClosing after the unload routine has run. RaiseUnload clears it first, so only
    /// a value set during that routine can keep a close cancelled without hiding.
    /// </summary>
    public bool hideOnClose = false;
    /// <summary>
    /// Stops a second Closing subscription when ShowForm is called again, which would otherwise run
    /// HandleClosing twice per close.
    /// </summary>
    public bool closingHooked = false;
    public bool overlayVisible = false;
    /// <summary>
    /// Created lazily by SetOverlayVisible the first time the overlay is turned on. Until then it
    /// is null, and OnPaint skips it only because overlayVisible is false.
    /// </summary>
    public System.Drawing.Bitmap overlayBitmap;
    public System.Drawing.Imaging.ImageAttributes overlayAttributes = new System.Drawing.Imaging.ImageAttributes();
    public System.Drawing.Graphics overlayGraphics;
    AppHost host=null;
    /// <summary>
    /// A single brush and pen are shared by every drawing method. Each method sets Color just
    /// before use, so the last color stays set after a call.
    /// </summary>
    System.Drawing.SolidBrush brush = new SolidBrush(Color.Black);
    System.Drawing.Pen pen = new Pen(Color.Black);
    /// <summary>
    /// These callbacks are filled in by BindEventHandlers or AddRunTimeEvent just before the
    /// matching handler is subscribed. The handlers call them without a null check.
    /// </summary>
    AppHost.KeyEventCallback keyDownCallback=null;
    AppHost.MouseEventCallback mouseDownCallback=null;
    AppHost.MouseEventCallback mouseMoveCallback=null;
    AppHost.MouseEventCallback mouseUpCallback=null;
    AppHost.ActionCallback unloadCallback=null;
    AppHost.ActionCallback loadCallback = null;
    /// <summary>
    /// InitializeComponent must run first, because the client bounds and the back bitmap are taken
    /// from the ClientSize it sets.
    /// </summary>
    public DrawingForm(AppHost parent)
    {
        this.host = parent;
        InitializeComponent();
        this.clientBounds = new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);
        this.backBitmap = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
        this.canvasGraphics = Graphics.FromImage(backBitmap);
    }

    /// <summary>
    /// The first form ever shown becomes host.MainForm. Every call makes this form
    /// host.CurrentForm. The load routine, if one is registered, runs on each call before the form
    /// becomes visible.
    /// </summary>
    public void ShowForm()
    {
        if (host.MainForm == null) host.MainForm = this;
        host.CurrentForm = this;
        this.MinimizeBox = false;
        if (!closingHooked)
        {
            this.Closing += new System.ComponentModel.CancelEventHandler(HandleClosing);
            closingHooked = true;
        }
        // The load routine runs here while the form is still hidden. Drawing it does lands in
        // backBitmap and appears on the first paint.
        if(host.Routines.Contains(this.controlName+StringResolver.Resolve(-352252923))) RaiseLoad();
        this.Show();
        isShown = true;
    }

    /// <summary>
    /// Closes the main form whatever its visibility, and any other form only while it is visible. A
    /// hidden secondary form is left alone.
    /// </summary>
    public void CloseIfHidden()
    {
        if (!(this != host.MainForm && this.Visible == false))
            this.Close();
    }
   
    /// <summary>
    /// While the host is not exiting, closing the main form runs its unload routine. If hideOnClose
    /// is still set, the close is cancelled; otherwise host.Terminate is called. After Terminate,
    /// the remaining steps run only when host.IsExiting is still false. A secondary form never
    /// really closes while the host runs: the close is always cancelled, and the form is hidden
    /// unless hideOnClose is set. Once the host is exiting, the close goes through unchanged.
    /// </summary>
    private void HandleClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (this == this.host.MainForm)
        {
            if (!host.IsExiting)
            {
                if(host.Routines.Contains(host.MainForm.controlName+StringResolver.Resolve(-352252871))) RaiseUnload();
                // IsExiting is checked again because the unload routine has just run and may have
                // changed it.
                if ((!(host.IsExiting)) && (host.MainForm.hideOnClose))
                {
                    e.Cancel = true;
                    return;
                }
            }
            if(host.MainForm != null)host.Terminate();
        }
        if (host.IsExiting) return;
        if(host.Routines.Contains(this.controlName+StringResolver.Resolve(-352252871))) RaiseUnload();
        // Both branches cancel the close. They differ only in whether the form is hidden.
        if (hideOnClose) e.Cancel = true;
        else
        {
            e.Cancel = true;
            this.Hide();
        }
    }

    /// <summary>
    /// The 240x266 client size set here fixes the size of backBitmap, canvasGraphics and
    /// clientBounds for the life of the form.
    /// </summary>
    private void InitializeComponent()
    {
        this.mainMenu = new System.Windows.Forms.MainMenu();
        this.SuspendLayout();
        // 
        // DrawingForm
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.ClientSize = new System.Drawing.Size(240, 266);
        this.Menu = mainMenu;
        this.MinimizeBox = false;
        this.Name = StringResolver.Resolve(-352252884);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// The whole back bitmap is drawn at the origin. The overlay is then drawn over clientBounds,
    /// using backBitmap's size as the source rectangle, and the color key makes the host's
    /// transparent color show through.
    /// </summary>
    protected override void OnPaint(PaintEventArgs pe)
    {
        pe.Graphics.DrawImage(backBitmap, 0, 0);
        if (overlayVisible) pe.Graphics.DrawImage(overlayBitmap, clientBounds, 0, 0,backBitmap.Width,backBitmap.Height, GraphicsUnit.Pixel,this.overlayAttributes);
    }

    /// <summary>
    /// Left empty so no background erase happens between paints. OnPaint already covers the client
    /// area with backBitmap.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e){}

    /// <summary>
    /// Each Graphics object built on a bitmap is released before that bitmap.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (canvasGraphics != null) canvasGraphics.Dispose();
        if (overlayGraphics != null) overlayGraphics.Dispose();
        brush.Dispose(); pen.Dispose(); overlayAttributes.Dispose();
        if (backBitmap != null) backBitmap.Dispose();
        if (overlayBitmap != null) overlayBitmap.Dispose();
        base.Dispose(disposing);
    }

    public string GetControlName() { return this.controlName; }

    /// <summary>
    /// The getter returns the live back bitmap, so changing it changes what the form paints.
    /// Setting null fills the bitmap with BackColor. Setting an image stretches it over
    /// clientBounds. Refresh then repaints at once.
    /// </summary>
    public System.Drawing.Bitmap ImageBitmap
    {
        get { return this.backBitmap; }
        set
        {
            if (value == null) { this.brush.Color = this.BackColor; this.canvasGraphics.FillRectangle(this.brush, 0, 0, this.Width, this.Height); }
            else
            {
                canvasGraphics.DrawImage(value, this.clientBounds, new Rectangle(0, 0, value.Width, value.Height), GraphicsUnit.Pixel);
            }
            this.Refresh();
        }
    }

    /// <summary>
    /// The key code is passed as its integer value, for example Keys.A becomes "65", formatted with
    /// the host culture.
    /// </summary>
    private void HandleKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
        this.host.CurrentSender = this.controlName;
        keyDownCallback(((Int32)e.KeyCode).ToString(AppHost.Culture));
    }

    /// <summary>
    /// Mouse coordinates are client-relative and reach the routine as culture-formatted strings.
    /// </summary>
    private void HandleMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        this.host.CurrentSender = this.controlName;
        mouseDownCallback(e.X.ToString(AppHost.Culture), e.Y.ToString(AppHost.Culture));
    }

    private void HandleMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        this.host.CurrentSender = this.controlName;
        mouseMoveCallback(e.X.ToString(AppHost.Culture), e.Y.ToString(AppHost.Culture));
    }

    private void HandleMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        this.host.CurrentSender = this.controlName;
        mouseUpCallback(e.X.ToString(AppHost.Culture), e.Y.ToString(AppHost.Culture));
    }


    /// <summary>
    /// The delegate is fetched again on every call. If the key is missing, the Hashtable returns
    /// null and the call throws, so callers check Contains first.
    /// </summary>
    private void RaiseLoad()
    {
        this.loadCallback = (AppHost.ActionCallback)this.host.Routines[this.controlName +StringResolver.Resolve(-352252923)];
        this.host.CurrentSender = this.controlName;
        this.loadCallback();
    }

    /// <summary>
    /// hideOnClose is reset before the routine runs, so the routine decides afresh whether a
    /// cancelled close leaves the form visible.
    /// </summary>
    private void RaiseUnload()
    {
        this.hideOnClose = false;
        this.unloadCallback = (AppHost.ActionCallback)this.host.Routines[this.controlName+StringResolver.Resolve(-352252871)];
        this.host.CurrentSender = this.controlName;
        this.unloadCallback();
    }
    /// <summary>
    /// For each of mouse down, move, up and key down, the routine is bound only if host.Routines
    /// holds a key made of controlName plus that event's suffix. Each call adds another
    /// subscription, so calling it twice runs each routine twice per event. Any failure, such as a
    /// routine of the wrong delegate type, is replaced by a new exception built from controlName
    /// without its first character. For that reason controlName must have at least one character.
    /// </summary>
    public void BindEventHandlers()
    {
        try
        {
            if (this.host.Routines.Contains(this.controlName+StringResolver.Resolve(-352252712)))
                { this.mouseDownCallback = (AppHost.MouseEventCallback)this.host.Routines[this.controlName+StringResolver.Resolve(-352252712)]; this.MouseDown += new MouseEventHandler(HandleMouseDown); }
            if (this.host.Routines.Contains(this.controlName+StringResolver.Resolve(-352252729)))
                { this.mouseMoveCallback = (AppHost.MouseEventCallback)this.host.Routines[this.controlName + StringResolver.Resolve(-352252729)]; this.MouseMove +=new MouseEventHandler(HandleMouseMove); }
            if (this.host.Routines.Contains(this.controlName+StringResolver.Resolve(-352252682)))
                { this.mouseUpCallback = (AppHost.MouseEventCallback)this.host.Routines[this.controlName+StringResolver.Resolve(-352252682)]; this.MouseUp += new MouseEventHandler(HandleMouseUp); }
            if (this.host.Routines.Contains(this.controlName + StringResolver.Resolve(-352252697)))
                { this.keyDownCallback = (AppHost.KeyEventCallback)this.host.Routines[this.controlName + StringResolver.Resolve(-352252697)]; this.KeyDown += new KeyEventHandler(HandleKeyDown); }
        }
        catch { throw new Exception(StringResolver.Resolve(-352252777)+ this.controlName.Remove(0,1) + StringResolver.Resolve(-352252745)); }
    }

    /// <summary>
    /// EventName must exactly match one of four resolved names, and any other value does nothing. A
    /// missing TargetFunction does not throw here, because the Hashtable returns null and that null
    /// is stored as the callback.
    /// </summary>
    public void AddRunTimeEvent(string EventName, string TargetFunction)
    {
        try
        {
            if (EventName == StringResolver.Resolve(-352252034)) { this.mouseDownCallback = (AppHost.MouseEventCallback)this.host.Routines[TargetFunction]; this.MouseDown += new MouseEventHandler(HandleMouseDown); }
            else if (EventName == StringResolver.Resolve(-352252050)) { this.mouseMoveCallback = (AppHost.MouseEventCallback)this.host.Routines[TargetFunction]; this.MouseMove += new MouseEventHandler(HandleMouseMove); }
            else if (EventName == StringResolver.Resolve(-352252130)) { this.mouseUpCallback = (AppHost.MouseEventCallback)this.host.Routines[TargetFunction]; this.MouseUp += new MouseEventHandler(HandleMouseUp); }
            else if (EventName == StringResolver.Resolve(-352252144)) { this.keyDownCallback = (AppHost.KeyEventCallback)this.host.Routines[TargetFunction]; this.KeyDown += new KeyEventHandler(HandleKeyDown); }
        }
        catch { throw new Exception(StringResolver.Resolve(-352252777) + this.controlName.Remove(0, 1) + StringResolver.Resolve(-352252745)); }
    }

    /// <summary>
    /// Setting BackColor also paints the whole back bitmap with that color, which erases everything
    /// drawn so far, and then repaints.
    /// </summary>
    public override Color BackColor
    {
        get { return base.BackColor; }
        set
        {
            base.BackColor = value;
            this.brush.Color = this.BackColor; this.canvasGraphics.FillRectangle(this.brush, 0, 0, this.Width, this.Height);
            this.Refresh();
        }
    }

    #region "Graphic Methods"
    /// <summary>
    /// The invalidated square is one pixel larger than the ellipse's bounds on each axis, and then
    /// grows by one more. This covers the outline pixels drawn on the right and bottom edges.
    /// Example: centre (10,10) with radius 3 invalidates (7,7) with size 8x8.
    /// </summary>
    public void DrawCircle(System.Drawing.Graphics myGraphics, int X, int Y, int radius, System.Drawing.Color c, bool fill)
    {
        // The fill and outline use a box 2*radius wide, while the invalidated box is built
        // separately so it can be made larger.
        Rectangle r = new Rectangle(X-radius, Y-radius, 2*radius+1, 2*radius+1);
        if (fill)
        {
            this.brush.Color = c;
            myGraphics.FillEllipse(this.brush, X-radius, Y-radius, 2*radius, 2*radius);
        }
        else
        {
            this.pen.Color = c;
            myGraphics.DrawEllipse(pen, X-radius,Y-radius, 2*radius,2*radius );
        }
        r.Height += 1;
        r.Width += 1;
        // Invalidate only marks the area. OnPaint later copies backBitmap into that clipped area.
        this.Invalidate(r);
    }

    /// <summary>
    /// When draw is false, a line is drawn between the two points. When it is true, a rectangle is
    /// outlined or filled. The corners may come in any order: (10,5) and (4,9) give rectangle (4,5)
    /// of size 6x4, and (4,5) of size 7x5 is invalidated.
    /// </summary>
    public void DrawShape(System.Drawing.Graphics myGraphics, int X, int Y, int X2, int Y2, System.Drawing.Color c, bool draw, bool fill)
    {
        Rectangle r = new Rectangle(Math.Min(X,X2), Math.Min(Y,Y2),Math.Abs(X2-X), Math.Abs(Y2-Y));
        if (draw)
        {
            if (fill == false)
            {
                this.pen.Color = c;
                myGraphics.DrawRectangle(pen, r);
            }
            else
            {
                this.brush.Color = c;
                myGraphics.FillRectangle(brush, r);
            }
        }
        else
        {
            this.pen.Color = c;
            myGraphics.DrawLine(pen, X,Y,X2,Y2 );
        }
        // DrawRectangle's outline reaches one pixel past the rectangle's right and bottom edges,
        // and this extra pixel covers it.
        r.Height += 1;
        r.Width += 1;
        this.Invalidate(r);
    }

    /// <summary>
    /// A new Font is built on each call from the form's font name and style at the given size, and
    /// disposed after drawing. The text wraps and is clipped inside the rectangle.
    /// </summary>
    public void DrawText(System.Drawing.Graphics myGraphics, string s, double size, int X, int Y, int X2, int Y2, System.Drawing.Color c)
    {
        // Normalised the same way as DrawShape, so the text box does not depend on which corner
        // comes first.
        Rectangle r = new Rectangle(Math.Min(X,X2), Math.Min(Y,Y2),Math.Abs(X2-X), Math.Abs(Y2-Y));
        this.brush.Color = c;
        using (Font f = new Font(this.Font.Name, (float)size, this.Font.Style)) myGraphics.DrawString(s, f, this.brush, r);
        r.Height += 1;
        r.Width += 1;
        this.Invalidate(r);
    }

    /// <summary>
    /// Draws the whole bitmap at its own size with its top-left corner at (X, Y). Nothing is
    /// clipped or scaled except by the target Graphics.
    /// </summary>
    public void DrawBitmap(System.Drawing.Graphics myGraphics, System.Drawing.Bitmap b, int X, int Y)
    {
        Rectangle r = new Rectangle(X, Y, b.Width, b.Height);
        myGraphics.DrawImage(b, X, Y, new Rectangle(0, 0, b.Width, b.Height), System.Drawing.GraphicsUnit.Pixel);
        r.Height += 1;
        r.Width += 1;
        this.Invalidate(r);
    }

    /// <summary>
    /// The bitmap is stretched into the normalised rectangle. Because the corners are normalised,
    /// swapping them does not mirror the image.
    /// </summary>
    public void DrawBitmapScaled(System.Drawing.Graphics myGraphics, System.Drawing.Bitmap b, int X, int Y, int X2, int Y2)
    {
        Rectangle r = new Rectangle(Math.Min(X, X2), Math.Min(Y, Y2), Math.Abs(X2 - X), Math.Abs(Y2 - Y));
        myGraphics.DrawImage(b, r, new Rectangle(0, 0, b.Width, b.Height), System.Drawing.GraphicsUnit.Pixel);
        r.Height += 1;
        r.Width += 1;
        this.Invalidate(r);
    }

    /// <summary>
    /// Reads Count rows of S starting at row Index, with X in column 0 and Y in column 1. Each
    /// value is parsed as a double in the host culture and truncated toward zero, so "3.7" gives 3
    /// and "-3.7" gives -3. Count must be at least 1, or P[0] is out of range.
    /// </summary>
    public void DrawPolygonFromGrid(System.Drawing.Graphics myGraphics, string[,] S, int Index, int Count, System.Drawing.Color c, bool fill)
    {
        int minX, maxX, minY, maxY;
        System.Drawing.Point[] P = new Point[Count];
        P[0].X = (int)Double.Parse(S[Index,0], AppHost.Culture); minX = maxX = P[0].X;
        P[0].Y = (int)Double.Parse(S[Index,1], AppHost.Culture); minY = maxY = P[0].Y;
        for (int i = 1; i < Count; i++)
        {
            P[i].X = (int)Double.Parse(S[Index+i,0], AppHost.Culture);
            minX = Math.Min(minX, P[i].X); maxX = Math.Max(maxX, P[i].X);
            P[i].Y = (int)Double.Parse(S[Index + i, 1], AppHost.Culture);
            minY = Math.Min(minY, P[i].Y); maxY = Math.Max(maxY, P[i].Y);
        }

        // This is the inclusive bounding box. Points (2,3), (8,3) and (5,9) give (2,3) with size
        // 7x7.
        Rectangle r = new Rectangle(minX, minY, maxX - minX+1, maxY - minY+1);
        if (fill)
        {
            this.brush.Color = c;
            myGraphics.FillPolygon(this.brush, P);
        }
        else
        {
            this.pen.Color = c;
            myGraphics.DrawPolygon(this.pen, P);
        }
        this.Invalidate(r);
    }

    /// <summary>
    /// Same as DrawPolygonFromGrid, but X comes from sX starting at startX and Y from sY
    /// starting at startY. Both lists must hold count entries from their start index.
    /// </summary>
    public void DrawPolygonFromLists(System.Drawing.Graphics myGraphics, string[] sX, int startX,string[] sY, int startY, int count, System.Drawing.Color c, bool fill)
    {
        int minX, maxX, minY, maxY;
        System.Drawing.Point[] P = new Point[count];
        // The first point seeds the min and max values, so count 0 fails here. The X and Y start
        // indexes advance together but need not be equal.
        P[0].X = (int)Double.Parse(sX[startX], AppHost.Culture); minX = maxX = P[0].X;
        P[0].Y = (int)Double.Parse(sY[startY], AppHost.Culture); minY = maxY = P[0].Y;
        for (int i = 1; i < count; i++)
        {
            P[i].X = (int)Double.Parse(sX[startX + i], AppHost.Culture);
            minX = Math.Min(minX, P[i].X); maxX = Math.Max(maxX, P[i].X);
            P[i].Y = (int)Double.Parse(sY[startY + i], AppHost.Culture);
            minY = Math.Min(minY, P[i].Y); maxY = Math.Max(maxY, P[i].Y);
        }

        Rectangle r = new Rectangle(minX, minY, maxX - minX+1, maxY - minY+1);
        if (fill)
        {
            this.brush.Color = c;
            myGraphics.FillPolygon(this.brush, P);
        }
        else
        {
            this.pen.Color = c;
            myGraphics.DrawPolygon(this.pen, P);
        }
        this.Invalidate(r);
    }

    public bool GetOverlayVisible() { return this.overlayVisible; }
    /// <summary>
    /// Turning the overlay on creates it once, at the current client size, filled with the host's
    /// transparent brush. The color key is set to that single color so unpainted overlay pixels do
    /// not show. Turning it off keeps the bitmap, so its drawing is still there when it is turned
    /// on again.
    /// </summary>
    public void SetOverlayVisible(bool value)
    {
        this.overlayVisible = value;
        if (this.overlayVisible && this.overlayBitmap==null)
        {
            this.overlayBitmap  = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
            overlayGraphics = System.Drawing.Graphics.FromImage(overlayBitmap);
            overlayGraphics.FillRectangle(this.host.TransparentBrush, this.clientBounds);
            this.overlayAttributes.SetColorKey(this.host.TransparentColor, this.host.TransparentColor);
        }
    }
    #endregion

    #region "Interface Procedures"
    /// <summary>
    /// These explicit interface members forward to the form's own name and Enabled property.
    /// </summary>
    String IEventBindable.GetName() { return this.controlName; }
    bool IEnabledControl.Enabled { get { return Enabled; } set { Enabled = value; } }
    #endregion
}

/// <summary>
/// Connects control events found by reflection to script routines. Routines are stored under SUB
/// plus a resolved separator plus the lowercased event name, and every event goes through
/// RaiseEvent.
/// </summary>
public sealed class EventRouter
{
    AppHost host;
    /// <summary>
    /// Maps the key a sender carries at index 0 to the control name used to build routine keys.
    /// </summary>
    public System.Collections.Hashtable nameByControl = new System.Collections.Hashtable();
    /// <summary>
    /// Holds one sender waiting to be handled on the main form's thread. pendingHandler also serves
    /// as the lock guarding it.
    /// </summary>
    object pendingSender = null;
    EventHandler pendingHandler = null;
    public EventRouter(AppHost parent)
    {
        host = parent;
        pendingHandler = new System.EventHandler(InvokePendingEvent);
    }

    /// <summary>
    /// A string is looked up in host.Items under a resolved prefix plus its lowercased name, and a
    /// missing name gives null. Any other object is cast directly to Control.
    /// </summary>
    public System.Windows.Forms.Control ResolveControl( object Item)
    {
        if (Item is String) return (System.Windows.Forms.Control)host.Items[StringResolver.Resolve(-352252159) + Item.ToString().ToLower(AppHost.Culture)];
        else return (System.Windows.Forms.Control)Item;
    }

    /// <summary>
    /// The event is found without regard to case. Any earlier routine under the same key is
    /// replaced by the delegate registered as TargetFunction. The key is written even when the
    /// event does not exist, before the exception is thrown. AddEventHandler needs the event's
    /// delegate type to be EventHandler.
    /// </summary>
    public void BindEvent( object Item, string SUB, string EventName, string TargetFunction)
    {
        System.Reflection.EventInfo e = Item.GetType().GetEvent(EventName, System.Reflection.BindingFlags.Instance |
                                                                            System.Reflection.BindingFlags.Public | 
                                                                            System.Reflection.BindingFlags.Static |
                                                                            System.Reflection.BindingFlags.IgnoreCase);

        host.Routines.Remove(SUB + StringResolver.Resolve(-352252159)+ EventName.ToLower(AppHost.Culture));
        host.Routines.Add(SUB + StringResolver.Resolve(-352252159) + EventName.ToLower(AppHost.Culture), host.Routines[TargetFunction]);
        if (e != null) e.AddEventHandler(Item, new System.EventHandler(RaiseEvent)); else throw new System.Exception(StringResolver.Resolve(-352252103));
    }

    /// <summary>
    /// Only public events are scanned, and an event is hooked only if a routine is registered under
    /// its lowercased name. Running it twice on the same item hooks those events twice.
    /// </summary>
    public void BindAllEvents( object Item, string SUB)
    {
        System.Reflection.EventInfo[] events = Item.GetType().GetEvents(System.Reflection.BindingFlags.Instance |
                                                                   System.Reflection.BindingFlags.Public |
                                                                   System.Reflection.BindingFlags.Static);
        for (int i = 0; i < events.Length; i++)
        {
            System.Reflection.EventInfo e = events[i];
            if (host.Routines.Contains(SUB + StringResolver.Resolve(-352252159)+ e.Name.ToLower(AppHost.Culture))) e.AddEventHandler(Item, new System.EventHandler(RaiseEvent));
        }
    }

    /// <summary>
    /// The sender must be an object[] holding the control key at [0] and the event name at [1].
    /// Calls from a thread other than the script thread are moved to the main form's thread through
    /// Invoke. Only one pending sender is kept at a time, so such calls take turns. Any failure,
    /// including a missing routine, is swallowed.
    /// </summary>
    public void RaiseEvent(object sender, System.EventArgs e)
    {
        try
        {
            // With no script thread recorded, every call runs directly on the calling thread.
            if (host.ScriptThread != null && host.ScriptThread != System.Threading.Thread.CurrentThread)
            {
                lock (pendingHandler)
                {
                    this.pendingSender = sender;
                    // Invoke waits until InvokePendingEvent has run on the main form's thread.
                    // Because the lock is held until then, pendingSender cannot be overwritten in
                    // between. With no main form, the call is dropped.
                    if (host.MainForm != null) host.MainForm.Invoke(pendingHandler);
                }
                return;
            }

            object[] par = (object[])sender;
            string SUB = (string)nameByControl[par[0]];
            host.CurrentSender = SUB;
            // The routine key has the same shape that BindEvent writes. An unmatched key gives
            // null, and the throw from calling it is swallowed below.
            AppHost.ActionCallback Code = (AppHost.ActionCallback)host.Routines[SUB + StringResolver.Resolve(-352252159)+ ((string)par[1]).ToLower(AppHost.Culture)];
            Code();
        }
        catch { }
    }

    /// <summary>
    /// Runs on the main form's thread through Invoke and ignores its own arguments. The slot is
    /// cleared before the routine runs.
    /// </summary>
    private void InvokePendingEvent(object sender, System.EventArgs e)
    {
        try
        {
            object[] par = (object[])pendingSender;
            this.pendingSender = null;
            string SUB = (string)nameByControl[par[0]];
            host.CurrentSender = SUB;
            AppHost.ActionCallback Code = (AppHost.ActionCallback)host.Routines[SUB + StringResolver.Resolve(-352252159) + ((string)par[1]).ToLower(AppHost.Culture)];
            Code();
        }
        catch { }
    }
}

/// <summary>
/// Orders values by numeric value rather than by text. Compared as text, "10" sorts before "9", but
/// here it sorts after. Values that do not parse in the host culture make Compare throw.
/// </summary>
public sealed class NumericComparer : System.Collections.IComparer
{
    public NumericComparer() {}
    public int Compare(object x, object y)
    {
        return (Double.Parse(x.ToString(), AppHost.Culture).CompareTo(double.Parse( y.ToString(), AppHost.Culture)));
    }
}

public sealed class ScriptHelpers
{
    AppHost host;
    /// <summary>
    /// Imported from the Windows CE core library. PlaySoundFile combines the two flag fields below
    /// on every call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("CoreDll.DLL", EntryPoint = "PlaySound", SetLastError = true)]
    private static extern int PlaySound(string fileName, int module, int flags);
    int soundAsyncFlag = 1;
    int soundFileNameFlag = 0x00020000;
    public ScriptHelpers(AppHost parent) { host = parent; }

    /// <summary>
    /// Appends to the list already in host.Items without clearing it, and returns the list's total
    /// count. A list holding 2 entries plus 3 matching files returns 5. The added entries are full
    /// paths under BasePath.
    /// </summary>
    public double CountFiles(string ListaInterna, string directory, string searchPattern)
    {
        System.Collections.ArrayList lista = (System.Collections.ArrayList)this.host.Items[ListaInterna];
        lista.AddRange(System.IO.Directory.GetFiles(System.IO.Path.Combine(this.host.BasePath, directory), searchPattern));
        return lista.Count;
    }

    public double CountDirectories(string ListaInterna, string directory, string searchPattern)
    {
        System.Collections.ArrayList lista = (System.Collections.ArrayList)this.host.Items[ListaInterna];
        lista.AddRange(System.IO.Directory.GetDirectories(System.IO.Path.Combine(this.host.BasePath, directory), searchPattern));
        return lista.Count;
    }

    public void PlaySoundFile(string file) { PlaySound(file, 0, soundFileNameFlag | soundAsyncFlag); }

    /// <summary>
    /// Pads with spaces so Substring never runs past the end. "abc" with start 2 and len 4 becomes
    /// "abc   ", which gives "c   ". A negative start or len still throws.
    /// </summary>
    public string PadAndSubstring(string stringa, int start, int len)
    {
        if (start + len > stringa.Length)
        {
            stringa=stringa + new string(' ', start + len - stringa.Length);
        }
        return stringa.Substring(start, len);
    }

    /// <summary>
    /// Parses only to test the input, and returns one of two resolved strings depending on whether
    /// parsing succeeded.
    /// </summary>
    public string ParseNumberOrError(string stringa)
    { try{ Double.Parse(stringa, AppHost.Culture); return StringResolver.Resolve(-352248417); }
      catch{ return StringResolver.Resolve(-352248441);  }
    }

    /// <summary>
    /// Looks up the manifest resource by the lowercased name, so resources must be stored under
    /// lowercase names. A missing resource gives a null stream, and the Bitmap constructor then
    /// throws.
    /// </summary>
    public Bitmap LoadBitmapResource(string name) { return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name.ToLower(AppHost.Culture))); }

    /// <summary>
    /// An empty string returns null. A path not found under BasePath shows a message box and
    /// returns null. Any non-string value is cast to Bitmap, so null passes through.
    /// </summary>
    public Bitmap LoadBitmap(object MC)
    {
        if (MC is string)
        {
            if ((string)MC == string.Empty) return null;
            string filename = System.IO.Path.Combine(this.host.BasePath, (string)MC);
            if (!System.IO.File.Exists(filename))
            {
                System.Windows.Forms.MessageBox.Show(StringResolver.Resolve(-352251949) + filename);
                return null;
            }
            else return new Bitmap( filename);
        }else return (Bitmap)MC;
    }

    /// <summary>
    /// Comparers are created on first request and cached on the host. 0 gives a culture comparer, 1
    /// a case-insensitive one, and any other value NumericComparer.
    /// </summary>
    public System.Collections.IComparer GetComparer(int tipo)
    {
        switch (tipo)
        {
            case 0:
                if (this.host.DefaultComparer == null) this.host.DefaultComparer = new System.Collections.Comparer(AppHost.Culture); 
                return this.host.DefaultComparer;
            case 1:
                if (this.host.TextComparer == null) this.host.TextComparer = new System.Collections.CaseInsensitiveComparer(AppHost.Culture);
                return this.host.TextComparer;
            default:
                if (this.host.NumberComparer == null) this.host.NumberComparer = new NumericComparer();
                return this.host.NumberComparer;
        }
    }

    /// <summary>
    /// Returns the parsed date as ticks in a double. Any input that does not match the format
    /// exactly returns 0.
    /// </summary>
    public double ParseDateTicks(string date, string format)
    { 
        try
        {return System.DateTime.ParseExact(date, format, AppHost.Culture).Ticks;}
        catch
        {return 0;}
    }

    /// <summary>
    /// With an empty SUB, returns every key in host.Items without its first character. Otherwise
    /// returns the children of the named Control or Menu. The array is sized to all children, but
    /// only IEventBindable children are filled, so the trailing slots stay null. Any other item, or
    /// a missing one, returns null.
    /// </summary>
    public string[] GetChildNames(string SUB)
    {
        string[] nomi = null;
        int i;
        if (SUB == string.Empty)
        {
            nomi = new string[this.host.Items.Count];
            i = 0;
            foreach (System.Collections.DictionaryEntry d in this.host.Items)
            { nomi[i++] = d.Key.ToString().Remove(0, 1); }
        }
        else
        {
            object item = this.host.Items[StringResolver.Resolve(-352252159) + SUB.ToLower(AppHost.Culture)];
            if (item is System.Windows.Forms.Control)
            {
                System.Windows.Forms.Control  ctrl = (System.Windows.Forms.Control )item;
                nomi = new string [ctrl.Controls.Count];
                i = 0;
                foreach (System.Windows.Forms.Control c in ctrl.Controls)
                {if(c is IEventBindable) nomi[i++] = ((IEventBindable)c).GetName().Remove(0, 1);}
            }else
            if (item is System.Windows.Forms.Menu)
            {
                System.Windows.Forms.Menu ctrl = (System.Windows.Forms.Menu)item;
                nomi = new string [ctrl.MenuItems.Count];
                i = 0;
                foreach (object c in ctrl.MenuItems)
                {if(c is IEventBindable) nomi[i++] = ((IEventBindable)c).GetName().Remove(0, 1);}
            }
        }
        return nomi;
    }

    /// <summary>
    /// Works on the full type name. If the resolved marker is found at index 10 or later, the text
    /// from eight characters past the marker's start is kept, and three particular results are
    /// swapped for replacement names. Otherwise the full name is returned. A missing item throws.
    /// </summary>
    public string GetControlTypeName(string elemento)
    {
        object item = this.host.Items[StringResolver.Resolve(-352252159) + elemento.ToLower(AppHost.Culture)];
        string result = item.GetType().ToString();
        int i = -1;
        if (result.Length > 9) i=result.IndexOf(StringResolver.Resolve(-352251907), 10);
        if (i > -1) 
        {
            result = result.Substring(i + 8);
            if (result == StringResolver.Resolve(-352251922)) result = StringResolver.Resolve(-352251934);
            else
                if (result == StringResolver.Resolve(-352252013)) result = StringResolver.Resolve(-352252028);
                else
                    if (result == StringResolver.Resolve(-352253211)) result = StringResolver.Resolve(-352251979);
        }
        return result;
    }

    /// <summary>
    /// Reads 8 bytes at Loc and converts them in the machine's byte order. Bytes not read at end of
    /// file stay zero.
    /// </summary>
    public double ReadDouble(System.IO.FileStream sSet, long Loc)
    {
        byte[] app = new byte[8];
        sSet.Seek(Loc, System.IO.SeekOrigin.Begin);
        sSet.Read(app, 0, 8);
        return BitConverter.ToDouble(app, 0);
    }

    /// <summary>
    /// Exactly bytes bytes are decoded with the host's text encoding, so for multibyte encodings
    /// the count is in bytes, not characters.
    /// </summary>
    public string ReadString(System.IO.FileStream sSet, long Loc, int bytes)
    {
        byte[] app = new byte[bytes];
        sSet.Seek(Loc, System.IO.SeekOrigin.Begin);
        sSet.Read(app, 0, app.Length);
        return this.host.TextEncoding.GetString(app, 0, app.Length);
    }

    /// <summary>
    /// FileStream.ReadByte returns -1 when Loc is at or past the end.
    /// </summary>
    public double ReadByteAt(System.IO.FileStream sSet, long Loc)
    {
        sSet.Seek(Loc, System.IO.SeekOrigin.Begin);
        return sSet.ReadByte();
    }

    /// <summary>
    /// Strings are written in the host's text encoding with no length prefix. Any other value must
    /// be a boxed double, because a boxed int fails the cast, and it is written as 8 bytes,
    /// matching ReadDouble.
    /// </summary>
    public void WriteValue(System.IO.FileStream sSet, long Loc, object value)
    {
        sSet.Seek(Loc, System.IO.SeekOrigin.Begin);
        byte[] app;
        if (value is string) app = this.host.TextEncoding.GetBytes((string)value);
        else app = BitConverter.GetBytes((double)value);
        sSet.Write(app, 0, app.Length);
    }

    /// <summary>
    /// The alpha channel is dropped, and each component is a decimal string from 0 to 255.
    /// </summary>
    public string[] ColorToStrings(System.Drawing.Color c)
    {
        String[] app = new String[3];
        app[0] = c.R.ToString();
        app[1] = c.G.ToString();
        app[2] = c.B.ToString();
        return app;
    }

    /// <summary>
    /// Tries the name under BasePath, then the name plus a resolved suffix. If neither file exists,
    /// the name goes to Process.Start unchanged.
    /// </summary>
    public void OpenFile(string eseguibile, string arg)
    {
        if(System.IO.File.Exists(System.IO.Path.Combine(this.host.BasePath, eseguibile)))eseguibile=System.IO.Path.Combine(this.host.BasePath, eseguibile);
        else
            if(System.IO.File.Exists(System.IO.Path.Combine(this.host.BasePath, eseguibile + StringResolver.Resolve(-352251994))))eseguibile=System.IO.Path.Combine(this.host.BasePath, eseguibile + StringResolver.Resolve(-352251994));
        System.Diagnostics.Process.Start(eseguibile, arg);
    }

    /// <summary>
    /// The value is converted to a string in the host culture and parsed back. Null gives 0, and
    /// text that is not a number throws.
    /// </summary>
    public double ToNumber(object data)
    {
        if (data == null) return 0;
        else return Double.Parse((string)Convert.ChangeType(data, typeof(string), AppHost.Culture), AppHost.Culture);
    }

    /// <summary>
    /// Null gives an empty string, and any other value is converted using the host culture.
    /// </summary>
    public string ToText(object data)
    {
        if (data == null) return string.Empty;
        else return (string)Convert.ChangeType(data, typeof(string), AppHost.Culture);
    }
}

/// <summary>
/// A label that can be named and enabled through the script interfaces. Its AddRunTimeEvent accepts
/// any event and binds nothing.
/// </summary>
public sealed class ScriptLabel: System.Windows.Forms.Label, IEventBindable, ITextControl , IEnabledControl
{
    public string ControlName;
    AppHost host = null;
    public ScriptLabel(AppHost  parent){ host = parent; }
    public String GetName() { return this.ControlName; }
    void IEventBindable.AddRunTimeEvent(string EventName, string TargetFunction){}
    bool IEnabledControl.Enabled { get { return Enabled; } set { Enabled = value; } }
}

/// <summary>
/// A panel with the same mouse routing as DrawingForm, using the same key suffixes and run-time
/// event names, but without key events and without its own drawing.
/// </summary>
public sealed class ScriptPanel : System.Windows.Forms.Panel , IEventBindable , IEnabledControl
{

    public string ControlName;
    AppHost host;
    AppHost.MouseEventCallback mouseDownCallback = null;
    AppHost.MouseEventCallback mouseMoveCallback = null;
    AppHost.MouseEventCallback mouseUpCallback = null;
    public ScriptPanel(AppHost parent) { host = parent; }

    #region Run Time Events
    public void AddRunTimeEvent(string EventName, string TargetFunction)
    {
        try
        {
            if (EventName == StringResolver.Resolve(-352252034)) { this.mouseDownCallback = (AppHost.MouseEventCallback)host.Routines[TargetFunction]; this.MouseDown += new MouseEventHandler(HandleMouseDown); }
            else if (EventName == StringResolver.Resolve(-352252050)) { this.mouseMoveCallback = (AppHost.MouseEventCallback)host.Routines[TargetFunction]; this.MouseMove += new MouseEventHandler(HandleMouseMove); }
            else if (EventName == StringResolver.Resolve(-352252130)) { this.mouseUpCallback = (AppHost.MouseEventCallback)host.Routines[TargetFunction]; this.MouseUp += new MouseEventHandler(HandleMouseUp); }
        }
        catch { throw new Exception(StringResolver.Resolve(-352252777) + this.ControlName.Remove(0, 1) + StringResolver.Resolve(-352252745)); }
    }

    public String GetName() { return this.ControlName; }

    private void HandleMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        this.host.CurrentSender = this.ControlName;
        mouseDownCallback(e.X.ToString(AppHost.Culture), e.Y.ToString(AppHost.Culture));
    }

    private void HandleMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        this.host.CurrentSender = this.ControlName;
        mouseMoveCallback(e.X.ToString(AppHost.Culture), e.Y.ToString(AppHost.Culture));
    }

    private void HandleMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        this.host.CurrentSender = this.ControlName;
        mouseUpCallback(e.X.ToString(AppHost.Culture), e.Y.ToString(AppHost.Culture));
    }

    public void BindEventHandlers()
    {
        try
        {
            if (this.host.Routines.Contains(this.ControlName + StringResolver.Resolve(-352252712)))
            { this.mouseDownCallback = (AppHost.MouseEventCallback)this.host.Routines[this.ControlName + StringResolver.Resolve(-352252712)]; this.MouseDown += new MouseEventHandler(HandleMouseDown); }
            if (this.host.Routines.Contains(this.ControlName + StringResolver.Resolve(-352252729)))
            { this.mouseMoveCallback = (AppHost.MouseEventCallback)this.host.Routines[this.ControlName + StringResolver.Resolve(-352252729)]; this.MouseMove += new MouseEventHandler(HandleMouseMove); }
            if (this.host.Routines.Contains(this.ControlName + StringResolver.Resolve(-352252682)))
            { this.mouseUpCallback = (AppHost.MouseEventCallback)this.host.Routines[this.ControlName + StringResolver.Resolve(-352252682)]; this.MouseUp += new MouseEventHandler(HandleMouseUp); }
        }
        catch { throw new Exception(StringResolver.Resolve(-352252777)+ this.ControlName.Remove(0,1) + StringResolver.Resolve(-352252745)); }
    }
    #endregion
    #region "Interface Procedures"
    bool IEnabledControl.Enabled { get { return Enabled; } set { Enabled = value; } }
    #endregion
}
