public sealed partial class HotKeyWindow
{
/// <summary>
/// MOD_WIN, the modifier every hot key is registered and released with.
/// </summary>
const int MOD_WIN = 8;

/// <summary>
/// Raised on WM_HOTKEY with handlerArgs as the sender, as EventRouter.RaiseEvent expects.
/// </summary>
public event System.EventHandler HotKeyPressed
{
	add { hotKeyHandler += value; }
	remove { hotKeyHandler -= value; }
}

void HandleActivate(object sender, System.EventArgs e)
{
	HandleActivate(Hwnd);
}

void HandleDeactivate(object sender, System.EventArgs e)
{
	HandleDeactivate(Hwnd);
}

/// <summary>
/// Each key is released first, so it can be registered again with this window and the key code
/// as its id.
/// </summary>
void HandleActivate(System.IntPtr window)
{
	if (!useKeys) return;
	for (int i = 0; i < keys.Length; i++)
	{
		UnregisterFunc1(MOD_WIN, keys[i]);
		RegisterHotKey(window, keys[i], MOD_WIN, keys[i]);
	}
}

void HandleDeactivate(System.IntPtr window)
{
	if (!useKeys) return;
	for (int i = 0; i < keys.Length; i++) UnregisterFunc1(MOD_WIN, keys[i]);
}

void HandleHotKey(int id)
{
	hotKeyId = id;
	if (hotKeyHandler != null) hotKeyHandler(handlerArgs, System.EventArgs.Empty);
}
}


public sealed partial class DeviceControl
{
/// <summary>
/// Raised when the input panel is shown or hidden, with handlerArgs as the sender.
/// </summary>
public event System.EventHandler InputPanelChanged
{
	add { changedHandler += value; }
	remove { changedHandler -= value; }
}

void InputPanelEnabledChanged(object sender, System.EventArgs e)
{
	if (changedHandler != null) changedHandler(handlerArgs, e);
}

void ReleaseResources()
{
	if (powerRequirement != System.IntPtr.Zero)
	{
		ReleasePowerRequirement(powerRequirement);
		powerRequirement = System.IntPtr.Zero;
	}
	if (inputPanel != null)
	{
		((Microsoft.WindowsCE.Forms.InputPanel)inputPanel).EnabledChanged -= new System.EventHandler(InputPanelEnabledChanged);
		inputPanel = null;
	}
}
}
