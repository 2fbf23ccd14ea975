/*
 * Wraps one parsed certificate structure and turns its fields into readable text. The constructor
 * reads the basic-constraints and key-usage extensions straight away, so a malformed extension
 * fails construction with a CertificateParsingException. Equals and GetHashCode both defer to the
 * wrapped structure, so they stay consistent with each other. ToString writes the header fields
 * one per line, then the signature as hex, then one line for each extension in the order the
 * extension table gives its OIDs.
 */
using System;
using System.Text;

internal sealed class CertificateInfo : ExtensionBase
{
    private readonly CertificateStructure certificateStructure;
    private readonly BasicConstraints basicConstraints;
    private readonly bool[] keyUsage;

    /// <summary>
    /// Flags whether hashCode has been computed, so the wrapped structure is hashed at most once
    /// per instance.
    /// </summary>
    private bool	hashValue;
    private int		hashCode;

    protected CertificateInfo()
    {
    }

    public CertificateInfo(CertificateStructure certificateStructure)
    {
        this.certificateStructure = certificateStructure;

        try
        {
            // GetExtensionValue returns null when the extension is absent, which leaves
            // basicConstraints null.
            var constraintsValue = GetExtensionValue(new ObjectIdentifier(StringDecoder.Decode(-1537902344)));
            if (constraintsValue != null)
            {
                basicConstraints = BasicConstraints.GetInstance(ExtensionUtilities.FromExtensionValue(constraintsValue));
            }
        }
        catch (Exception e)
        {
            // Any failure while decoding the extension becomes a parsing exception whose message
            // ends with the inner exception's text.
            throw new CertificateParsingException(StringDecoder.Decode(-1537738514) + e);
        }

        try
        {
            var keyUsageValue = GetExtensionValue(new ObjectIdentifier(StringDecoder.Decode(-1537902408)));
            if (keyUsageValue != null)
            {
                var bits = BitString.GetInstance(ExtensionUtilities.FromExtensionValue(keyUsageValue));
                var bytes = bits.GetBytes();
                // The bit count excludes trailing pad bits: for 2 bytes with 7 pad bits, 16 - 7 =
                // 9 usable bits.
                var length = bytes.Length * 8 - bits.GetPadBits();
                // The array is at least 9 long, so callers can index positions 0 to 8 without a
                // length check; for example, 3 usable bits still give 9 entries, and entries 3 to
                // 8 stay false.
                keyUsage = new bool[length < 9 ? 9 : length];
                for (var i = 0; i != length; i++)
                {
                    // Bits are read most significant first: bit 0 is the 0x80 bit of byte 0, and
                    // bit 9 is the 0x40 bit of byte 1.
                    keyUsage[i] = (bytes[i / 8] & (0x80 >> (i % 8))) != 0;
                }
            }
            else
            {
                keyUsage = null;
            }
        }
        catch (Exception e)
        {
            throw new CertificateParsingException(StringDecoder.Decode(-1537738704) + e);
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == this)
        {
            return true;
        }

        var other = obj as CertificateInfo;

        if (other == null)
        {
            return false;
        }

        // Two instances are equal when their wrapped structures are equal, whatever the state of
        // the parsed extension fields.
        return this.certificateStructure.Equals(other.certificateStructure);
    }

    public override int GetHashCode()
    {
        // Locking ensures the flag and the cached value are written together, so no thread can see
        // the flag set before the hash is stored.
        lock (this)
        {
            if (!hashValue)
            {
                hashCode = certificateStructure.GetHashCode();
                hashValue = true;
            }

            return hashCode;
        }
    }

    public override string ToString()
    {
        var buf = new System.Text.StringBuilder();
        var nl = Platform.NewLine;
        buf.Append(StringDecoder.Decode(-1537737815)).Append(GetVersion()).Append(nl);
        buf.Append(StringDecoder.Decode(-1537737777)).Append(GetSerialNumber()).Append(nl);
        buf.Append(StringDecoder.Decode(-1537737747)).Append(GetIssuer()).Append(nl);
        buf.Append(StringDecoder.Decode(-1537737981)).Append(GetNotBefore()).Append(nl);
        buf.Append(StringDecoder.Decode(-1537737951)).Append(GetNotAfter()).Append(nl);
        buf.Append(StringDecoder.Decode(-1537737913)).Append(GetSubject()).Append(nl);
        buf.Append(StringDecoder.Decode(-1537737883)).Append(GetPublicKey()).Append(nl);
        buf.Append(StringDecoder.Decode(-1537738085)).Append(GetSignatureAlgorithmName()).Append(nl);

        var signature = GetSignature();
        // The first 20 signature bytes share a line with the label, and the loop below writes the
        // rest as 20-byte hex lines: a 50-byte signature gives chunks at offsets 0, 20 and 40, the
        // last one 10 bytes long.
        buf.Append(StringDecoder.Decode(-1537738055)).Append(Hex.ToHexString(signature, 0, 20)).Append(nl);

        for (var i = 20; i < signature.Length; i += 20)
        {
            var length = System.Math.Min(20, signature.Length - i);
            buf.Append(StringDecoder.Decode(-1537738017)).Append(Hex.ToHexString(signature, i, length)).Append(nl);
        }

        var extensions = certificateStructure.GetTbsCertificate().GetExtensions();
        if (extensions != null)
        {
            System.Collections.IEnumerator e = extensions.GetExtensionOids().GetEnumerator();
            // The extensions header is only written when at least one OID exists.
            if (e.MoveNext())
            {
                buf.Append(StringDecoder.Decode(-1537737987));

                do
                {
                    var oid = (ObjectIdentifier)e.Current;
                    var extension = extensions.GetExtension(oid);
                    // An extension with no value still ends with a newline, giving an empty line.
                    if (extension.Value != null)
                    {
                        var obj = AsnObject.FromByteArray(extension.Value.GetOctets());
                        // Before the decoded body, each line shows whether the extension is marked
                        // critical.
                        buf.Append(StringDecoder.Decode(-1537738218)).Append(extension.IsCritical()).Append(StringDecoder.Decode(-1537906607));
                        try
                        {
                            if (oid.Equals(CertificateExtensions.BasicConstraintsOid))
                            {
                                buf.Append(BasicConstraints.GetInstance(obj));
                            }
                            else if (oid.Equals(CertificateExtensions.KeyUsageOid))
                            {
                                buf.Append(KeyUsage.GetInstance(obj));
                            }
                            else if (oid.Equals(MiscObjectIds.NetscapeCertTypeOid))
                            {
                                buf.Append(new NetscapeCertTypeInfo((BitString)obj));
                            }
                            else if (oid.Equals(MiscObjectIds.NetscapeRevocationUrlOid))
                            {
                                buf.Append(new NetscapeRevocationUrlInfo((Ia5String)obj));
                            }
                            else if (oid.Equals(MiscObjectIds.VerisignCzagOid))
                            {
                                buf.Append(new VerisignCzagInfo((Ia5String)obj));
                            }
                            else
                            {
                                // For unrecognised OIDs the line holds the OID text plus a generic
                                // ASN.1 dump of the decoded object.
                                buf.Append(oid.GetId());
                                buf.Append(StringDecoder.Decode(-1537738177)).Append(AsnDump.DumpAsString((SessionWrapperBase)obj));
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure while decoding or formatting an extension falls back to
                            // its OID and a fixed message, so one bad extension does not stop the
                            // rest of the dump.
                            buf.Append(oid.GetId());
                            buf.Append(StringDecoder.Decode(-1537738177)).Append(StringDecoder.Decode(-1537738193));
                        }
                    }

                    buf.Append(nl);
                }
                while (e.MoveNext());
            }
        }

        return buf.ToString();
    }
}
