// Stands in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes: ObscuredInt, ObscuredLong
// and ObscuredDouble hold their value (not hidden in memory here) and convert to and from the plain
// type both ways, so arithmetic and comparisons work on the plain value.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    [System.Serializable]
    public struct ObscuredInt
    {
        readonly int value;
        ObscuredInt(int value) { this.value = value; }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt v) { return v.value; }
        public override string ToString() { return value.ToString(); }
    }

    [System.Serializable]
    public struct ObscuredLong
    {
        readonly long value;
        ObscuredLong(long value) { this.value = value; }
        public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
        public static implicit operator long(ObscuredLong v) { return v.value; }
        public override string ToString() { return value.ToString(); }
    }

    [System.Serializable]
    public struct ObscuredDouble
    {
        readonly double value;
        ObscuredDouble(double value) { this.value = value; }
        public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
        public static implicit operator double(ObscuredDouble v) { return v.value; }
        public override string ToString() { return value.ToString(); }
    }
}
