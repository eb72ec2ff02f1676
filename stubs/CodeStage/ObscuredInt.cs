// Stand-in for the anti-cheat library's obscured int (CodeStage.AntiCheat; outside code, not
// available here): the value is kept XOR-ed with a random key chosen on each assignment, so it is not
// found in memory as plain bits. It converts to and from int implicitly, so it is used as an int.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        readonly int key;
        readonly int hidden;

        ObscuredInt(int value)
        {
            key = Random.Shared.Next(int.MinValue, int.MaxValue);
            hidden = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }

        public static implicit operator int(ObscuredInt value) { return value.hidden ^ value.key; }

        public override string ToString() { return ((int)this).ToString(); }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt o ? (int)o == (int)this : obj is int i && i == (int)this;
        }

        public override int GetHashCode() { return ((int)this).GetHashCode(); }
    }
}

namespace CodeStage.AntiCheat
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace CodeStage.AntiCheat.Common
{
    internal static class NamespacePlaceholder
    {
    }
}
