public sealed partial class RegistryApi: System.MarshalByRefObject, System.IDisposable
{
/// <summary>
/// Releases nothing of its own; keyHandle is not touched here.
/// </summary>
public void Dispose()
{
}
/// <summary>
/// Native key handle, held as a uint to match the hKey parameter of every registry import below.
/// </summary>
uint keyHandle;
[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegOpenKeyEx", SetLastError=true)]
static extern int RegOpenKeyEx(uint hKey, string subKey, int options, int samDesired, ref uint resultKey);

[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegCreateKeyEx", SetLastError=true)]
static extern int RegCreateKeyEx(uint hKey, string subKey, int reserved, string className, RegistryOptions options, int samDesired, System.IntPtr securityAttributes, ref uint resultKey, ref RegistryDisposition disposition);

/// <summary>
/// nameLength is in and out: it passes the capacity of the name buffer in characters and comes back
/// as the length written. The return value is a native error code rather than a thrown exception.
/// </summary>
[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegEnumKeyEx", SetLastError=true)]
static extern int RegEnumKeyEx(uint hKey, int index, char[] name, ref int nameLength, int reserved, byte[] className, int classLength, int lastWriteTime);

[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegEnumValue", SetLastError=true)]
static extern int RegEnumValue(uint hKey, int index, char[] name, ref int nameLength, int reserved, int type, byte[] data, int dataLength);

/// <summary>
/// The counts and maximum name and value lengths it returns let a caller size the char and byte
/// buffers for RegEnumKeyEx and RegEnumValue before enumerating.
/// </summary>
[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegQueryInfoKey", SetLastError=true)]
static extern int RegQueryInfoKey(uint hKey, char[] className, ref int classLength, int reserved, out int subKeys, out int maxSubKeyLength, out int maxClassLength, out int values, out int maxValueNameLength, out int maxValueLength, int securityDescriptor, int lastWriteTime);

/// <summary>
/// type and dataLength are both in and out. dataLength carries the buffer size going in and the
/// stored size coming back.
/// </summary>
[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegQueryValueEx", SetLastError=true)]
static extern int RegQueryValueEx(uint hKey, string valueName, int reserved, ref RegistryValueType type, byte[] data, ref int dataLength);

[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegSetValueExW", SetLastError=true)]
static extern int RegSetValueEx(uint hKey, string valueName, int reserved, RegistryValueType type, byte[] data, int dataLength);

[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegCloseKey", SetLastError=true)]
static extern int RegCloseKey(uint hKey);

[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegDeleteKey", SetLastError=true)]
static extern int RegDeleteKey(uint hKey, string subKey);

[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegDeleteValue", SetLastError=true)]
static extern int RegDeleteValue(uint hKey, string valueName);

[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegFlushKey", SetLastError=true)]
static extern int RegFlushKey(uint hKey);

/// <summary>
/// Member values are the native registry type codes, so a cast to or from int passes straight
/// through the interop calls.
/// </summary>
enum RegistryValueType : int
{
Unknown = 0,
REG_SZ = 1,
REG_EXPAND_SZ = 2,
REG_BINARY = 3,
REG_DWORD = 4,
REG_MULTI_SZ = 7
}

/// <summary>
/// The options and disposition of RegCreateKeyEx, with the native values.
/// </summary>
enum RegistryOptions : int
{
REG_OPTION_NON_VOLATILE = 0,
REG_OPTION_VOLATILE = 1
}

/// <summary>
/// Returned through RegCreateKeyEx's ref parameter, telling whether the key was new or already
/// existed.
/// </summary>
enum RegistryDisposition : int
{
REG_CREATED_NEW_KEY = 1,
REG_OPENED_EXISTING_KEY = 2
}
}


public sealed class CryptoApi
{
[System.Runtime.InteropServices.DllImport("coredll.dll")]
private static extern bool CryptAcquireContext(ref System.IntPtr provider, string container, string providerName, System.UInt32 providerType, System.UInt32 flags);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
private static extern bool CryptReleaseContext(System.IntPtr provider, System.UInt32 flags);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
private static extern bool CryptGenRandom(System.IntPtr provider, int length, byte[] buffer);

/// <summary>
/// Declares its own copies of CryptAcquireContext and CryptReleaseContext alongside the outer
/// class's private ones.
/// </summary>
private sealed class NativeMethods
{

/// <summary>
/// static readonly rather than const, so these algorithm ids are read at run time and cannot serve
/// as switch case labels or attribute arguments.
/// </summary>
public static readonly uint CALG_MD5 = 32771;

public static readonly uint CALG_DES = 26113;

public static readonly uint CALG_RC2 = 26114;

public static readonly uint CALG_RC4 = 26625;

[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern bool CryptAcquireContext(ref System.IntPtr provider, string container, string providerName, System.UInt32 providerType, System.UInt32 flags);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern bool CryptReleaseContext(System.IntPtr provider, System.UInt32 flags);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern bool CryptDeriveKey(System.IntPtr provider, uint algorithm, System.IntPtr baseData, uint flags, ref System.IntPtr key);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern bool CryptCreateHash(System.IntPtr provider, uint algorithm, System.IntPtr key, uint flags, ref System.IntPtr hash);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern bool CryptHashData(System.IntPtr hash, byte[] data, uint dataLength, uint flags);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern bool CryptEncrypt(System.IntPtr key, System.IntPtr hash, bool final, uint flags, byte[] data, ref uint dataLength, uint bufferLength);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern bool CryptDecrypt(System.IntPtr key, System.IntPtr hash, bool final, uint flags, byte[] data, ref uint dataLength);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern bool CryptDestroyHash(System.IntPtr hash);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern bool CryptDestroyKey(System.IntPtr key);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern System.UInt32 GetLastError();
[System.Runtime.InteropServices.DllImport("coredll.dll")]
public static extern System.UInt32 FormatMessage(System.UInt32 flags, string source, System.UInt32 messageId, System.UInt32 languageId, System.Text.StringBuilder buffer, System.UInt32 size, string[] arguments);
}
}


/// <summary>
/// The chosen encoding is fixed at construction and kept only in a private field.
/// </summary>
public sealed class EncodingProvider
{
System.Text.Encoding encoding = null;

public EncodingProvider()
{
	encoding = System.Text.Encoding.UTF8;
}

public EncodingProvider(int id)
{
	// Encoding.GetEncoding throws for a code page the platform does not support, so construction
	// fails rather than leaving a null encoding.
	encoding = System.Text.Encoding.GetEncoding(id);
}
}


/// <summary>
/// Wraps a double used as an exponent. Its * operator raises rather than multiplies.
/// </summary>
public struct PowerScalar
{
double value;

public PowerScalar(double value)
{
	this.value = value;
}

/// <summary>
/// The exponent reaches Math.Pow through the implicit conversion below. For example, 2.0 * new
/// PowerScalar(3) gives Pow(2, 3) = 8. Only double-on-the-left matches this operator. new
/// PowerScalar(3) * 2.0 converts to double and multiplies, giving 6.
/// </summary>
public static double operator *(double a, PowerScalar exponent)
{
	return System.Math.Pow(a, exponent);
}

public static implicit operator double(PowerScalar scalar)
{
	return scalar.value;
}
}


public sealed partial class HotKeyWindow: Microsoft.WindowsCE.Forms.MessageWindow
{
System.EventHandler hotKeyHandler;
object[] handlerArgs;
bool useKeys;
bool handleAll;
public int hotKeyId;
/// <summary>
/// Stays null when the first constructor gets useDefaultKeys false. The second constructor takes
/// whatever array it is given.
/// </summary>
int[] keys;
[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RegisterHotKey", SetLastError=true)]
static extern bool RegisterHotKey(System.IntPtr hWnd, int id, int modifiers, int virtualKey);

/// <summary>
/// Public, writable instance fields. Field initializers run before either constructor body, so the
/// default key array sees these values, 193 to 197.
/// </summary>
public int GamepadButton1 = 193;
public int GamepadButton2 = 194;
public int GamepadButton3 = 195;
public int GamepadButton4 = 196;
public int GamepadButton5 = 197;
public int VK_LEFT = 37;
public int VK_RIGHT = 39;
public int VK_UP = 38;
public int VK_DOWN = 40;
public int VK_RETURN = 13;

[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "UnregisterFunc1")]
private static extern bool UnregisterFunc1(int modifiers, int virtualKey);
/// <summary>
/// With trackActivation false, the form's activation events are not followed, and the handlers run
/// only once, here.
/// </summary>
public HotKeyWindow(System.Windows.Forms.Form form, bool trackActivation, bool useDefaultKeys, bool handleAllKeys)
{
	if (useDefaultKeys)
	{
		// Copies the current button values into a new array. Changing the Gamepad fields
		// afterwards does not change keys.
		keys = new int[5] {GamepadButton1, GamepadButton2, GamepadButton3, GamepadButton4, GamepadButton5};
	}

	useKeys = useDefaultKeys;
	handleAll = handleAllKeys;
	if (trackActivation)
	{
		form.Activated += new System.EventHandler(HandleActivate);
		form.Deactivate += new System.EventHandler(HandleDeactivate);
	}

	// Runs the deactivate handler before the activate handler with the window handle, so
	// construction goes through the same order as a form regaining focus. handlerArgs is still
	// null during both calls because it is built afterwards.
	HandleDeactivate(Hwnd);
	HandleActivate(Hwnd);
	handlerArgs = new object[2] {this, StringResolver.Resolve(-352248545)};
}

public HotKeyWindow(System.Windows.Forms.Form form, bool trackActivation, int[] keyList, bool handleAllKeys)
{
	// Stores the caller's array reference, so later edits to keyList are seen here. A null keyList
	// leaves keys null even though useKeys is true.
	keys = keyList;
	useKeys = true;
	handleAll = handleAllKeys;
	if (trackActivation)
	{
		form.Activated += new System.EventHandler(HandleActivate);
		form.Deactivate += new System.EventHandler(HandleDeactivate);
	}

	HandleDeactivate(Hwnd);
	HandleActivate(Hwnd);
	handlerArgs = new object[2] {this, StringResolver.Resolve(-352248545)};
}

protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message message)
{
	switch (message.Msg)
	{
		// 0x0312 is the Windows hot-key message. Its WParam carries the id given to
		// RegisterHotKey, which HandleHotKey receives as an int. Every other message must fall
		// through to the base window procedure.
		case 0x0312:
			HandleHotKey(message.WParam.ToInt32());
			break;
		default:
			base.WndProc(ref message);
			break;
	}
}
}


public sealed partial class DeviceControl: System.IDisposable
{
object inputPanel;
System.EventHandler changedHandler;
object[] handlerArgs;
/// <summary>
/// Typed to hold the handle that SetPowerRequirement returns, which ReleasePowerRequirement later
/// takes back.
/// </summary>
System.IntPtr powerRequirement;
[System.Runtime.InteropServices.DllImport("coredll.dll")]
static extern int SetForegroundWindow(int hWnd);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
static extern int GetDesktopWindow();
[System.Runtime.InteropServices.DllImport("coredll.dll")]
static extern bool KernelIoControl(int ioControlCode, System.IntPtr inBuffer, int inBufferSize, byte[] outBuffer, int outBufferSize, ref int bytesReturned);
/// <summary>
/// Each device context from GetDC is handed back with ReleaseDC on the same window handle.
/// </summary>
[System.Runtime.InteropServices.DllImport("coredll")]
static extern System.IntPtr GetDC(System.IntPtr hWnd);
[System.Runtime.InteropServices.DllImport("coredll")]
static extern void ReleaseDC(System.IntPtr hWnd, System.IntPtr hdc);
/// <summary>
/// Two ExtEscape overloads differ only in input: an int array for a multi-value request, or a
/// single int passed by reference.
/// </summary>
[System.Runtime.InteropServices.DllImport("coredll")]
static extern System.IntPtr ExtEscape(System.IntPtr hdc, int escape, int inputSize, int[] input, int outputSize, System.IntPtr output);
[System.Runtime.InteropServices.DllImport("coredll")]
static extern System.IntPtr ExtEscape(System.IntPtr hdc, int escape, int inputSize, ref int input, int outputSize, System.IntPtr output);
[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "CeRunAppAtEvent", SetLastError=true)]
static extern bool CeRunAppAtEvent(string application, int eventCode);

/// <summary>
/// The time argument is the native SYSTEMTIME laid out as raw bytes rather than a marshaled struct.
/// </summary>
[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "CeRunAppAtTime", SetLastError=true)]
static extern bool CeRunAppAtTime(string application, byte[] time);

[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "SystemIdleTimerReset")]
static extern void SystemIdleTimerReset();

[System.Runtime.InteropServices.DllImport("aygshell.dll", EntryPoint = "SHIdleTimerReset", SetLastError=true)]
static extern void SHIdleTimerReset();

[System.Runtime.InteropServices.DllImport("Coredll.dll")]
static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, uint extraInfo);
[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "SetPowerRequirement")]
static extern System.IntPtr SetPowerRequirement(string device, int deviceState, int deviceFlags, System.IntPtr systemState, int stateFlags);

[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "ReleasePowerRequirement")]
static extern int ReleasePowerRequirement(System.IntPtr handle);

/// <summary>
/// The clipboard calls below work only between a successful OpenClipboard and the matching
/// CloseClipboard.
/// </summary>
[System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError=true)]
static extern bool OpenClipboard(System.IntPtr owner);
[System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError=true)]
static extern bool CloseClipboard();
[System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError=true)]
static extern bool EmptyClipboard();
[System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError=true)]
static extern bool IsClipboardFormatAvailable(int format);
[System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError=true)]
static extern System.IntPtr GetClipboardData(uint format);
[System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError=true)]
static extern System.IntPtr SetClipboardData(uint format, System.IntPtr data);
[System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError=true)]
static extern System.IntPtr LocalAlloc(uint flags, uint size);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
internal static extern bool SHGetSpecialFolderPath(System.IntPtr hwnd, System.Text.StringBuilder path, int folder, int create);
[System.Runtime.InteropServices.DllImport("coredll.dll")]
static extern System.IntPtr GetFocus();
[System.Runtime.InteropServices.DllImport("coredll.dll")]
static extern int SendMessage(System.IntPtr hwnd, uint msg, uint wParam, uint lParam);

/// <summary>
/// Public, writable instance fields whose values equal the numbers in their names. Each
/// DeviceControl carries its own copy.
/// </summary>
public int Code0 = 0;
public int Code1 = 1;
public int Code2 = 2;
public int Code3 = 3;
public int Code4 = 4;
public int Code5 = 5;
public int Code6 = 6;
public int Code8 = 8;
public int Code9 = 9;
public int Code10 = 10;
public int Code11 = 11;
public int Code12 = 12;
/// <summary>
/// Both Bluetooth calls return a status code. BthGetMode delivers the mode through its out
/// parameter.
/// </summary>
[System.Runtime.InteropServices.DllImport("BthUtil.dll", EntryPoint = "BthGetMode")]
static extern int BthGetMode(out int mode);

[System.Runtime.InteropServices.DllImport("BthUtil.dll", EntryPoint = "BthSetMode")]
static extern int BthSetMode(int mode);

public int Code2B = 2;
public int Code5B = 5;
public int Code6B = 6;
public int Code7 = 7;
public int Code11B = 11;
public int Code20 = 20;
public int Code36 = 36;
public int Code38 = 38;

public DeviceControl()
{
	// handlerArgs is built first, so it is set even if the input panel cannot be created.
	handlerArgs = new object[2] {this, StringResolver.Resolve(-352248846)};
	try
	{
		// Creating the InputPanel throws on a device without one. The catch then leaves inputPanel
		// null, so code that uses it must allow for null. It is held as object and cast back each
		// time it is used.
		inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
		((Microsoft.WindowsCE.Forms.InputPanel)inputPanel).EnabledChanged += new System.EventHandler(InputPanelEnabledChanged);
	}
	catch
	{
		inputPanel = null;
	}
}

/// <summary>
/// Static initializers run in text order, so these three fields must stay above
/// ioctlHalGetDeviceId. Moved below it, they would still be zero when it is computed.
/// </summary>
static int fileDeviceHal = 257;
static int fileAnyAccess = 0;
static int methodBuffered = 0;
/// <summary>
/// Traced: 257 &lt;&lt; 16 is 16842752, and the shifts of the two zero fields add nothing. OR-ing
/// 84 gives 16842836 (0x01010054).
/// </summary>
static int ioctlHalGetDeviceId = (fileDeviceHal << 16) | (fileAnyAccess << 14) | (84) | (methodBuffered);
public void Dispose()
{
	// All cleanup is delegated to ReleaseResources, so Dispose holds no logic of its own.
	ReleaseResources();
}
}
