/*
 * Adds bitwise flag tests to enum values and in-place random shuffles for arrays and lists. Both
 * flag tests require the two values to have exactly the same enum type. Each value is then widened
 * to a signed or unsigned 64-bit integer, chosen by the enum's underlying type code, before
 * masking. The shuffles walk the collection once, swapping each slot with a randomly chosen slot
 * at or after it, and draw from Unity's global random state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ExtensionMethods
{
    /// <summary>
    /// True only when every bit set in flag is also set in e. For example, e = 0b0110 with flag =
    /// 0b0100 masks to 0b0100, which equals flag, so the result is true. A zero flag always returns
    /// true.
    /// </summary>
    public static bool HasEnumFlag(this Enum e, Enum flag)
    {
        if (flag == null)
        {
            throw new ArgumentNullException("flag");
        }

        if (e.GetType() != flag.GetType())
        {
            throw new ArgumentException(string.Format("The type of the given flag is not of type {0}", e.GetType()), "flag");
        }

        // Signed and unsigned underlying types take separate paths because Convert.ToInt64 throws
        // on a UInt64 value above long.MaxValue.
        switch (e.GetTypeCode())
        {
            case TypeCode.SByte:
            case TypeCode.Int16:
            case TypeCode.Int32:
            case TypeCode.Int64:
                return (Convert.ToInt64(e) & Convert.ToInt64(flag)) == Convert.ToInt64(flag);

            case TypeCode.Byte:
            case TypeCode.UInt16:
            case TypeCode.UInt32:
            case TypeCode.UInt64:
                return (Convert.ToUInt64(e) & Convert.ToUInt64(flag)) == Convert.ToUInt64(flag);
        }

        throw new Exception(string.Format("The comparison of the type {0} is not implemented.", e.GetType().Name));
    }

    /// <summary>
    /// True when the two values share at least one set bit. For example, 0b0011 and 0b0110 mask to
    /// 0b0010, so the result is true. A zero value on either side returns false.
    /// </summary>
    public static bool HasAnyFlagInCommon(this Enum e, Enum _enum)
    {
        if (_enum == null)
        {
            throw new ArgumentNullException("flag");
        }

        if (e.GetType() != _enum.GetType())
        {
            throw new ArgumentException(string.Format("The type of the given flag is not of type {0}", e.GetType()), "flag");
        }

        switch (e.GetTypeCode())
        {
            case TypeCode.SByte:
            case TypeCode.Int16:
            case TypeCode.Int32:
            case TypeCode.Int64:
                return (Convert.ToInt64(e) & Convert.ToInt64(_enum)) != 0;

            case TypeCode.Byte:
            case TypeCode.UInt16:
            case TypeCode.UInt32:
            case TypeCode.UInt64:
                return (Convert.ToUInt64(e) & Convert.ToUInt64(_enum)) != 0;
        }

        throw new Exception(string.Format("The comparison of the type {0} is not implemented.", e.GetType().Name));
    }

    public static void Shuffle<T>(this T[] _array)
    {
        // Random.Range with int arguments excludes the max, so rand falls in [a, Length - 1]. The
        // last slot needs no pass, and empty or one-element arrays are left unchanged.
        for (int a = 0; a < _array.Length - 1; a++)
        {
            int rand = UnityEngine.Random.Range(a, _array.Length);
            T tempGO = _array[rand];
            _array[rand] = _array[a];
            _array[a] = tempGO;
        }
    }

    public static void Shuffle<T>(this List<T> _list)
    {
        // Uses the same swap walk as the array overload, through the list indexer.
        for (int a = 0; a < _list.Count - 1; a++)
        {
            int rand = UnityEngine.Random.Range(a, _list.Count);
            T tempGO = _list[rand];
            _list[rand] = _list[a];
            _list[a] = tempGO;
        }
    }
}
