// Stand-in for TrueSync (outside library): FP, deterministic Q32.32 fixed-point arithmetic.
using System;

namespace TrueSync
{
    public struct FP
    {
        const long OneRaw = 1L << 32;

        long _serializedValue;

        FP(long rawValue)
        {
            _serializedValue = rawValue;
        }

        public static FP FromFloat(float value)
        {
            return new FP((long)Math.Round((double)value * OneRaw));
        }

        public float AsFloat()
        {
            return (float)((double)_serializedValue / OneRaw);
        }

        public int AsInt()
        {
            return (int)(_serializedValue >> 32);
        }

        public override string ToString()
        {
            return AsFloat().ToString();
        }

        public static implicit operator FP(int value)
        {
            return new FP((long)value << 32);
        }

        public static implicit operator FP(float value)
        {
            return FromFloat(value);
        }

        public static FP operator +(FP a, FP b)
        {
            return new FP(a._serializedValue + b._serializedValue);
        }

        public static FP operator -(FP a, FP b)
        {
            return new FP(a._serializedValue - b._serializedValue);
        }

        public static FP operator *(FP a, FP b)
        {
            return new FP((long)(((Int128)a._serializedValue * b._serializedValue) >> 32));
        }

        public static FP operator /(FP a, FP b)
        {
            return new FP((long)(((Int128)a._serializedValue << 32) / b._serializedValue));
        }

        public static bool operator ==(FP a, FP b)
        {
            return a._serializedValue == b._serializedValue;
        }

        public static bool operator !=(FP a, FP b)
        {
            return a._serializedValue != b._serializedValue;
        }

        public static bool operator <(FP a, FP b)
        {
            return a._serializedValue < b._serializedValue;
        }

        public static bool operator >(FP a, FP b)
        {
            return a._serializedValue > b._serializedValue;
        }

        public static bool operator <=(FP a, FP b)
        {
            return a._serializedValue <= b._serializedValue;
        }

        public static bool operator >=(FP a, FP b)
        {
            return a._serializedValue >= b._serializedValue;
        }
    }
}
