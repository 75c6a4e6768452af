/*
 * Value type that stores a number as an int count of hundredths, so 1.5 is held as 150.
 * Conversions round once on the way in. Addition and subtraction are exact on the stored ints,
 * while multiplication and division truncate toward zero back to hundredths.
 */
using System;

namespace HotUpdateScripts
{
    /// <summary>
    /// 定点数，保留两位小数
    /// </summary>
    public struct FixedPoint
    {
        public const int CARDINAL_NUMBER = 100;

        private int rawValue;

        public float Scalar
        {
            get { return rawValue * 0.01f; }
        }

        public FixedPoint(float value)
        {
            // Math.Round defaults to rounding halves to even, so a scaled value of exactly 12.5
            // stores 12.
            rawValue = (int)Math.Round(value * CARDINAL_NUMBER);
        }

        public override string ToString()
        {
            return Scalar.ToString();
        }

        public static implicit operator FixedPoint(float value)
        {
            return new FixedPoint(value);
        }

        public static implicit operator FixedPoint(int value)
        {
            // Goes through the float constructor, so (FixedPoint)1 stores 100.
            return new FixedPoint(value);
        }

        public static explicit operator float(FixedPoint value)
        {
            return value.Scalar;
        }

        public static explicit operator int(FixedPoint value)
        {
            // Integer division truncates toward zero: 1.99 gives 1 and -1.5 gives -1.
            return value.rawValue / CARDINAL_NUMBER;
        }

        public static FixedPoint operator +(FixedPoint x, FixedPoint y)
        {
            return new FixedPoint { rawValue = x.rawValue + y.rawValue };
        }

        public static FixedPoint operator -(FixedPoint x, FixedPoint y)
        {
            return new FixedPoint { rawValue = x.rawValue - y.rawValue };
        }

        public static FixedPoint operator *(FixedPoint x, FixedPoint y)
        {
            // Multiplies as long before dividing: 1.5 × 2.25 is 150 × 225 / 100 = 337, which is
            // 3.37.
            return new FixedPoint { rawValue = (int)((long)x.rawValue * y.rawValue / CARDINAL_NUMBER) };
        }

        public static FixedPoint operator /(FixedPoint x, FixedPoint y)
        {
            // 1 / 3 is 100 × 100 / 300 = 33, which is 0.33; the remainder is dropped.
            return new FixedPoint { rawValue = (int)(x.rawValue * (long)CARDINAL_NUMBER / y.rawValue) };
        }

        public static FixedPoint operator -(FixedPoint x)
        {
            return new FixedPoint { rawValue = -x.rawValue };
        }

        public static bool operator ==(FixedPoint x, FixedPoint y)
        {
            return x.rawValue == y.rawValue;
        }

        public static bool operator !=(FixedPoint x, FixedPoint y)
        {
            return x.rawValue != y.rawValue;
        }

        public static bool operator >(FixedPoint x, FixedPoint y)
        {
            return x.rawValue > y.rawValue;
        }

        public static bool operator <(FixedPoint x, FixedPoint y)
        {
            return x.rawValue < y.rawValue;
        }

        public static bool operator >=(FixedPoint x, FixedPoint y)
        {
            return x.rawValue >= y.rawValue;
        }

        public static bool operator <=(FixedPoint x, FixedPoint y)
        {
            return x.rawValue <= y.rawValue;
        }

        public override bool Equals(object o)
        {
            if (o is FixedPoint other)
                return rawValue == other.rawValue;
            return false;
        }

        public override int GetHashCode()
        {
            // Equal values get equal hashes, since equality compares rawValue only.
            return rawValue;
        }
    }
}
