// Stand-in for the Code Stage Anti-Cheat Toolkit obscured types: values kept XOR-ed in memory, prefs kept plain in PlayerPrefs.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        // Key given to values created from now on; each value keeps the key it was made with.
        internal static int currentCryptoKey = 444444;

        private readonly int cryptoKey;
        private readonly int hiddenValue;

        private ObscuredInt(int value)
        {
            cryptoKey = currentCryptoKey;
            hiddenValue = value ^ cryptoKey;
        }

        public static void SetNewCryptoKey(int newKey)
        {
            currentCryptoKey = newKey;
        }

        private int Value { get { return hiddenValue ^ cryptoKey; } }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }
        public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.Value + 1); }
        public static ObscuredInt operator --(ObscuredInt value) { return new ObscuredInt(value.Value - 1); }

        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }

    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private readonly int cryptoKey;
        private readonly int hiddenValue;

        private ObscuredBool(bool value)
        {
            cryptoKey = ObscuredInt.currentCryptoKey;
            hiddenValue = (value ? 1 : 0) ^ cryptoKey;
        }

        private bool Value { get { return (hiddenValue ^ cryptoKey) != 0; } }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.Value; }

        public bool Equals(ObscuredBool other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }

    // No encryption here: ints as they are, bools as 1/0.
    public static class ObscuredPrefs
    {
        public static int GetInt(string key, int defaultValue)
        {
            return UnityEngine.PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, value);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            return UnityEngine.PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
