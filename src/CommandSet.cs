/// <summary>
/// A layout built with base arguments 113, 9, 0, 0. It registers its primary and secondary
/// name-table entries but leaves the tertiary entry unregistered. The default entry is empty and
/// EntryLimit is set to 6.
/// </summary>
internal sealed class CommandSet : LayoutBase
{
    protected readonly RegistryAccessor Registry;

    public CommandSet() : base(113, 9, 0, 0)
    {
        Registry = new RegistryAccessor(this, null, null);
        PrimaryEntry = Register(new EntryValue(1, NameTable.Lookup(StringDecoder.Decode(-1537884548))));
        SecondaryEntry = Register(new EntryValue(1, NameTable.Lookup(StringDecoder.Decode(-1537885797))));
        TertiaryEntry = new EntryValue(1, NameTable.Lookup(StringDecoder.Decode(-1537885705)));
        DefaultEntry = EntryValue.Empty;
        EntryLimit = 6;
    }
}
