// Stand-in for the program's hidden string table: each id is given back as its own invariant
// text, so names built from it stay distinct and consistent. It holds no table and decodes nothing.
public static class StringResolver
{
    public static string Resolve(int id)
    {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
