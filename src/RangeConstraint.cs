/*
 * Holds an optional value with optional lower and upper bounds, and each bound must lie in 1 to
 * 999 inclusive. It is built either from explicit values or by reading a session. In the session,
 * a NullableInt element is the value, and constants tagged 0 and 1 are the lower and upper bounds.
 */
using System;

internal sealed class RangeConstraint : SessionWrapperBase
{
    private readonly NullableInt _value;
    private readonly NullableInt _lower;
    private readonly NullableInt _upper;

    public RangeConstraint(NullableInt value, NullableInt lower, NullableInt upper)
    {
        // A null bound is allowed and skips the check; only bounds that are present are validated,
        // and the value itself is stored without any range check.
        if (lower != null)
        {
            // Example: 1 and 999 pass, while 0 or 1000 throw ArgumentException.
            if (lower.Value.GetIntValue() < 1 || lower.Value.GetIntValue() > 999)
            {
                throw new ArgumentException(StringDecoder.Decode(-1537904874));
            }
        }

        if (upper != null)
        {
            if (upper.Value.GetIntValue() < 1 || upper.Value.GetIntValue() > 999)
            {
                throw new ArgumentException(StringDecoder.Decode(-1537904859));
            }
        }

        _value = value;
        _lower = lower;
        _upper = upper;
    }

    private RangeConstraint(Session session)
    {
        // Every element is examined: a later NullableInt overwrites an earlier one, and elements
        // of any other type are ignored.
        for (int index = 0; index < session.GetCount(); index++)
        {
            if (session[index] is NullableInt value)
            {
                _value = value;
            }
            else if (session[index] is ConstantValue constant)
            {
                switch (constant.GetTagNumber())
                {
                    case 0:
                        _lower = NullableInt.GetInstance(constant, false);
                        if (_lower.Value.GetIntValue() < 1 || _lower.Value.GetIntValue() > 999)
                        {
                            throw new ArgumentException(StringDecoder.Decode(-1537904824));
                        }
                        break;
                    case 1:
                        _upper = NullableInt.GetInstance(constant, false);
                        if (_upper.Value.GetIntValue() < 1 || _upper.Value.GetIntValue() > 999)
                        {
                            throw new ArgumentException(StringDecoder.Decode(-1537904994));
                        }
                        break;
                    // A constant with any tag other than 0 or 1 makes the whole construction fail.
                    default:
                        throw new ArgumentException(StringDecoder.Decode(-1537904980));
                }
            }
        }
    }
}
