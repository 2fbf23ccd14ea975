/// <summary>
/// Adds nothing to its base; the constructor passes the source straight through unchanged.
/// </summary>
internal sealed class CertificateWrapper : CertificateWrapperBase
{
	public CertificateWrapper(CertificateSource source) : base(source)
	{
	}
}
