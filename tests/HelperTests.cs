/*
 * Tests ScriptHelpers against an AppHost whose BasePath is a fresh temporary folder holding
 * dir/sub1 and dir/sub2, so file and bitmap names resolve inside it. Each test calls one group of
 * helpers and checks their return values: file counts and binary reads, text and number
 * conversions, bitmap loading, child names, sound, process start, and two small types.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class HelperTests
{
    readonly AppHost host = new AppHost();
    readonly ScriptHelpers helpers;

    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own folder.
    /// </summary>
    public HelperTests()
    {
        helpers = new ScriptHelpers(host);
        host.BasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(Path.Combine(host.BasePath, "dir", "sub1"));
        Directory.CreateDirectory(Path.Combine(host.BasePath, "dir", "sub2"));
    }

    [Fact]
    public void CountsAppendToTheListAndValuesReadBackFromTheirOffset()
    {
        File.WriteAllText(Path.Combine(host.BasePath, "dir", "a.txt"), "");
        // The list already holds one entry, so the counts include it: 1 plus a.txt gives 2 files,
        // then 2 plus sub1 and sub2 gives 4, the list's length after each append.
        host.Items[Support.Key("list")] = new ArrayList { "before" };
        Assert.Equal(2, helpers.CountFiles(Support.Key("list"), "dir", "*.txt"));
        Assert.Equal(4, helpers.CountDirectories(Support.Key("list"), "dir", "*"));

        using (FileStream file = new FileStream(Path.Combine(host.BasePath, "data"), FileMode.Create))
        {
            // The double at offset 4 takes 8 bytes, ending at 12 where the text starts; "héllo"
            // takes 6 bytes in UTF-8, since é needs two.
            helpers.WriteValue(file, 4, 2.5);
            helpers.WriteValue(file, 12, "héllo");
            Assert.Equal(2.5, helpers.ReadDouble(file, 4));
            Assert.Equal("héllo", helpers.ReadString(file, 12, 6));
            Assert.Equal((double)'h', helpers.ReadByteAt(file, 12));
            // Offset 18 is the end of the data, so the byte read gives -1.
            Assert.Equal(-1, helpers.ReadByteAt(file, 18));
        }
    }

    [Fact]
    public void TextAndNumberHelpersGiveWhatTheirCommentsSay()
    {
        // The substring from index 1, "bc", is padded with spaces to 5 characters.
        Assert.Equal("bc   ", helpers.PadAndSubstring("abc", 1, 5));
        // A number that parses and one that does not give two different resolved texts.
        Assert.Equal(StringResolver.Resolve(-352248417), helpers.ParseNumberOrError("1.5"));
        Assert.Equal(StringResolver.Resolve(-352248441), helpers.ParseNumberOrError("x"));
        Assert.Equal(0, helpers.ToNumber(null));
        Assert.Equal(1.5, helpers.ToNumber("1.5"));
        Assert.Equal("", helpers.ToText(null));
        Assert.Equal("1.5", helpers.ToText(1.5));
        // A real date gives its ticks; 31 February fails to parse and gives 0.
        Assert.Equal(new DateTime(2024, 2, 29).Ticks, helpers.ParseDateTicks("29/02/2024", "dd/MM/yyyy"));
        Assert.Equal(0, helpers.ParseDateTicks("31/02/2024", "dd/MM/yyyy"));
        Assert.Equal(new[] { "1", "2", "3" }, helpers.ColorToStrings(Color.FromArgb(1, 2, 3)));

        string[] numbers = { "10", "2", "1.5" };
        // Comparer 2 orders by value: as text, "10" would sort before "2".
        Array.Sort(numbers, helpers.GetComparer(2));
        Assert.Equal(new[] { "1.5", "2", "10" }, numbers);
        // Comparer 1 ignores case, 0 does not, and 3 gives the same instance as 2.
        Assert.Equal(0, helpers.GetComparer(1).Compare("ABC", "abc"));
        Assert.NotEqual(0, helpers.GetComparer(0).Compare("ABC", "abc"));
        Assert.Same(helpers.GetComparer(2), helpers.GetComparer(3));
    }

    [Fact]
    public void BitmapsLoadFromBasePathOrTheProgramsResources()
    {
        new Bitmap(3, 2).Save(Path.Combine(host.BasePath, "pic.png"));
        // Names load from BasePath and an empty name gives null, while LOGO.PNG comes from the
        // program's embedded resources as a 32x32 image.
        Assert.Equal(new Size(3, 2), helpers.LoadBitmap("pic.png").Size);
        Assert.Null(helpers.LoadBitmap(""));
        Assert.Equal(new Size(32, 32), helpers.LoadBitmapResource("LOGO.PNG").Size);
    }

    [Fact]
    public void ChildNamesListItemsOrBindableChildrenAndTypeNamesNameTheType()
    {
        DrawingForm form = Support.NewForm(host, "form");
        ScriptLabel label = new ScriptLabel(host);
        label.ControlName = Support.Key("label");
        form.Controls.Add(label);
        form.Controls.Add(new Button());
        // An empty name lists the host's items, giving the form's key without its first character.
        Assert.Equal(new[] { Support.Key("form").Remove(0, 1) }, helpers.GetChildNames(""));
        // For the form, each child yields its name without the first character, and the Button,
        // which has no bindable name, yields null.
        Assert.Equal(new[] { label.ControlName.Remove(0, 1), null }, helpers.GetChildNames("Form"));
        Assert.Equal(typeof(DrawingForm).ToString(), helpers.GetControlTypeName("form"));
        form.Dispose();
    }

    [Fact]
    public void PlaySoundFileHandsTheFileAndFlagsToTheDevice()
    {
        // NativeStderr captures what the native sound call writes: the file name and two flag
        // values.
        Assert.Equal("PlaySound a.wav 0 0x20001\n", Support.NativeStderr(() => helpers.PlaySoundFile("a.wav")));
    }

    [Fact]
    public void OpenFileRunsAProgramUnderBasePathOrPassesTheNameOn()
    {
        string output = Path.Combine(host.BasePath, "out");
        // The script writes its first argument to out, so that file's content shows what OpenFile
        // passed to the program.
        File.WriteAllText(Path.Combine(host.BasePath, "prog"), "#!/bin/sh\necho \"$1\" > " + output + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(host.BasePath, "prog")).WaitForExit();
        helpers.OpenFile("prog", "argument");
        Assert.Equal("argument\n", WaitForFile(output));
        // "sh" does not exist under BasePath, so it is passed on as given and the system finds it.
        helpers.OpenFile("sh", "-c \"echo passed > " + output + "2\"");
        Assert.Equal("passed\n", WaitForFile(output + "2"));
    }

    /// <summary>
    /// Waits up to 200 × 20 ms for the file to appear, then 100 ms more so the writer can finish
    /// before the read.
    /// </summary>
    static string WaitForFile(string path)
    {
        for (int i = 0; i < 200 && !File.Exists(path); i++) System.Threading.Thread.Sleep(20);
        System.Threading.Thread.Sleep(100);
        return File.ReadAllText(path);
    }

    [Fact]
    public void PowerScalarRaisesAndEncodingProviderNeedsAKnownCodePage()
    {
        // 2 times PowerScalar(3) is 2 cubed, 8.
        Assert.Equal(8.0, 2.0 * new PowerScalar(3));
        // Code page 1252 is expected to construct; 12345 is expected to throw.
        new EncodingProvider(1252);
        Assert.ThrowsAny<Exception>(() => new EncodingProvider(12345));
    }
}
