/*
 * Converts formatter values to primitive and arbitrary types by passing every call to
 * System.Convert with the invariant culture. Each method first rejects a null value with
 * ArgumentNullException. As a result, null never reaches Convert, whose own null handling would
 * instead return defaults such as 0, false or an empty string. Out-of-range and unparsable input
 * surfaces as the OverflowException, FormatException or InvalidCastException that Convert throws.
 */
using System;
namespace TalraZo.System.Runtime.Serialization
{
public class FormatterConverter : IFormatterConverter {
  public FormatterConverter() {
  }

    /// <summary>
    /// ChangeType needs the value to implement IConvertible unless it already has the target type.
    /// Otherwise it throws InvalidCastException.
    /// </summary>
    public object Convert(object value, Type type) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      // The invariant culture makes string parsing independent of the thread's current culture.
      // For example, "1.5" becomes the double 1.5 even where the local decimal separator is a
      // comma.
      return global::System.Convert.ChangeType(
          value,
          type,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Works like the Type overload but picks the target by TypeCode. For example, TypeCode.Int32
    /// turns "42" into a boxed int 42.
    /// </summary>
    public object Convert(object value, TypeCode typeCode) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ChangeType(
          value,
          typeCode,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A string must read "True" or "False" in any casing. A number gives true when it is non-zero.
    /// </summary>
    public bool ToBoolean(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToBoolean(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Out-of-range input throws OverflowException instead of wrapping around, so 300 or -1 cannot
    /// become a byte.
    /// </summary>
    public byte ToByte(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToByte(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    public char ToChar(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      // A string converts only if it has exactly one character; "ab" throws FormatException.
      return global::System.Convert.ToChar(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    public DateTime ToDateTime(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      // Strings are parsed with invariant date formats, so a date written in a local format may be
      // rejected or read differently.
      return global::System.Convert.ToDateTime(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    public decimal ToDecimal(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToDecimal(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    public double ToDouble(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToDouble(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    public short ToInt16(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToInt16(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    public int ToInt32(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      // Fractional input is rounded to the nearest integer, with ties going to the even number:
      // 2.5 gives 2 and 3.5 gives 4.
      return global::System.Convert.ToInt32(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    public long ToInt64(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToInt64(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The sbyte and unsigned conversions carry CLSCompliant(false) because those return types are
    /// outside the Common Language Specification.
    /// </summary>
    [CLSCompliant(false)]
    public sbyte ToSByte(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToSByte(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    public float ToSingle(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToSingle(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    public string ToString(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToString(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    [CLSCompliant(false)]
    public ushort ToUInt16(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToUInt16(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    [CLSCompliant(false)]
    public uint ToUInt32(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToUInt32(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }

    [CLSCompliant(false)]
    public ulong ToUInt64(object value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }

      return global::System.Convert.ToUInt64(
          value,
          global::System.Globalization.CultureInfo.InvariantCulture);
    }
}
}
