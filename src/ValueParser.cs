/*
 * Holds either a key or a handle, together with an option set. It is built directly from one of
 * them, or from a session whose first element decides which one is set and whose second element
 * supplies the options.
 */
using System;

internal sealed class ValueParser : SessionWrapperBase
{
    private readonly KeyValue _key;
    private readonly ValueHandle _handle;
    private readonly OptionSet _options;

    private ValueParser(Session session)
    {
        SessionWrapperBase first = session[0];
        // An IntegerValue first element yields the key from its base object; any other first
        // element becomes the handle, so only one of _key and _handle is set.
        if (first is IntegerValue integer)
        {
            // Only tag 0 is accepted; any other tag throws an ArgumentException whose message ends
            // with that tag number.
            if (integer.GetTagNumber() != 0)
            {
                throw new ArgumentException(string.Concat(StringDecoder.Decode(-1537875566), integer.GetTagNumber()), StringDecoder.Decode(-1537875535));
            }

            _key = KeyValue.GetInstance(integer.GetBaseObject());
        }
        else
        {
            _handle = ValueHandle.GetInstance(first);
        }

        // Options always come from the second session element, whichever branch set the key or
        // handle.
        _options = OptionSet.GetInstance(session[1]);
    }

    public ValueParser(KeyValue key, OptionSet options)
    {
        _key = key;
        _options = options;
    }

    public ValueParser(ValueHandle handle, OptionSet options)
    {
        _handle = handle;
        _options = options;
    }
}
