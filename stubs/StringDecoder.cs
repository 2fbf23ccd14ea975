// Stand-in for the obfuscator's string table. It decodes nothing: each key comes back as its own
// text, so every hidden string stays distinct. No table and no plain text are held here.
public static class StringDecoder
{
    public static string Decode(int key)
    {
        return key.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
