/// <summary>
/// Sealed HandlerBase subclass whose constructors only forward arguments to the base, plus one
/// shared static instance.
/// </summary>
internal sealed class DefaultHandler : HandlerBase {
    public DefaultHandler() {
    }
    public DefaultHandler(SessionWrapperBase session) : base(session) {
    }
    /// <summary>
    /// Fixes the base flag to false; only same-assembly code can choose it through the next
    /// overload.
    /// </summary>
    public DefaultHandler(ItemSource source) : base(source, false) {
    }
    internal DefaultHandler(ItemSource source, bool option) : base(source, option) {
    }
    public static readonly DefaultHandler Default = new DefaultHandler();
}
