// Stand-in for the CodeStage Anti-Cheat Toolkit obscured types (CodeStage.AntiCheat.ObscuredTypes):
// the value is kept masked in memory under a per-value random key and converts back implicitly,
// so arithmetic and comparison work as on the plain type.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredKeys
    {
        [ThreadStatic] static Random rng;
        internal static int NextInt() => (rng ??= new Random(Guid.NewGuid().GetHashCode())).Next(int.MinValue, int.MaxValue) | 1;
        internal static long NextLong() => ((long)NextInt() << 32) ^ (uint)NextInt();
    }

    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        /// <summary>
        /// Unity's serializer skips these private fields, so a value set in the inspector or an
        /// asset is not kept in this stub; the library marks its fields for serialization.
        /// </summary>
        int key, hidden;
        /// <summary>
        /// No fake copy is kept and no cheating detector hears of a mismatch here, unlike the
        /// library.
        /// </summary>
        ObscuredInt(int value) { key = ObscuredKeys.NextInt(); hidden = value ^ key; }
        int Value => hidden ^ key;

        public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
        public static implicit operator int(ObscuredInt v) => v.Value;
        public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v.Value + 1);
        public static ObscuredInt operator --(ObscuredInt v) => new ObscuredInt(v.Value - 1);
        public static bool operator ==(ObscuredInt a, ObscuredInt b) => a.Value == b.Value;
        public static bool operator !=(ObscuredInt a, ObscuredInt b) => a.Value != b.Value;
        public bool Equals(ObscuredInt other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObscuredInt o && Equals(o);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        int key, hidden;
        ObscuredFloat(float value) { key = ObscuredKeys.NextInt(); hidden = BitConverter.ToInt32(BitConverter.GetBytes(value), 0) ^ key; }
        float Value => BitConverter.ToSingle(BitConverter.GetBytes(hidden ^ key), 0);

        public static implicit operator ObscuredFloat(float v) => new ObscuredFloat(v);
        public static implicit operator float(ObscuredFloat v) => v.Value;
        public bool Equals(ObscuredFloat other) => Value.Equals(other.Value);
        public override bool Equals(object obj) => obj is ObscuredFloat o && Equals(o);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    [Serializable]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>
    {
        long key, hidden;
        ObscuredDouble(double value) { key = ObscuredKeys.NextLong(); hidden = BitConverter.DoubleToInt64Bits(value) ^ key; }
        double Value => BitConverter.Int64BitsToDouble(hidden ^ key);

        public static implicit operator ObscuredDouble(double v) => new ObscuredDouble(v);
        public static implicit operator double(ObscuredDouble v) => v.Value;
        public bool Equals(ObscuredDouble other) => Value.Equals(other.Value);
        public override bool Equals(object obj) => obj is ObscuredDouble o && Equals(o);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }
}
