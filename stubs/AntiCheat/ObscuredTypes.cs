// Stand-in for CodeStage.AntiCheat.ObscuredTypes (Anti-Cheat Toolkit): values kept XOR-ed with the key current when set.
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// In this stub, each type only XORs its value with the key that was current when it was set.
    /// The toolkit's types also keep a decoy copy and report a mismatch to its cheating detector
    /// when that detector runs.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredIntConverter))]
    public struct ObscuredInt
    {
        static int cryptoKey = 444444;

        [SerializeField] int hiddenValue;
        [SerializeField] int currentCryptoKey;

        public static void SetNewCryptoKey(int newKey)
        {
            cryptoKey = newKey;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt { currentCryptoKey = cryptoKey, hiddenValue = value ^ cryptoKey };
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.hiddenValue ^ value.currentCryptoKey;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt o && (int)o == (int)this;
        }

        public override int GetHashCode()
        {
            return ((int)this).GetHashCode();
        }

        public override string ToString()
        {
            return ((int)this).ToString();
        }
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredFloatConverter))]
    public struct ObscuredFloat
    {
        static int cryptoKey = 230887;

        [SerializeField] int hiddenValue;
        [SerializeField] int currentCryptoKey;

        public static void SetNewCryptoKey(int newKey)
        {
            cryptoKey = newKey;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat { currentCryptoKey = cryptoKey, hiddenValue = BitConverter.SingleToInt32Bits(value) ^ cryptoKey };
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return BitConverter.Int32BitsToSingle(value.hiddenValue ^ value.currentCryptoKey);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat o && ((float)o).Equals((float)this);
        }

        public override int GetHashCode()
        {
            return ((float)this).GetHashCode();
        }

        public override string ToString()
        {
            return ((float)this).ToString();
        }
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredBoolConverter))]
    public struct ObscuredBool
    {
        static byte cryptoKey = 215;

        [SerializeField] byte hiddenValue;
        [SerializeField] byte currentCryptoKey;

        public static void SetNewCryptoKey(byte newKey)
        {
            cryptoKey = newKey;
        }

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool { currentCryptoKey = cryptoKey, hiddenValue = (byte)((value ? 1 : 0) ^ cryptoKey) };
        }

        public static implicit operator bool(ObscuredBool value)
        {
            return (value.hiddenValue ^ value.currentCryptoKey) != 0;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredBool o && (bool)o == (bool)this;
        }

        public override int GetHashCode()
        {
            return ((bool)this).GetHashCode();
        }

        public override string ToString()
        {
            return ((bool)this).ToString();
        }
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredStringConverter))]
    public sealed class ObscuredString
    {
        static string cryptoKey = "4441";

        [SerializeField] char[] hiddenValue;
        [SerializeField] string currentCryptoKey;

        public static void SetNewCryptoKey(string newKey)
        {
            cryptoKey = newKey;
        }

        static char[] Xor(string text, string key)
        {
            char[] result = text.ToCharArray();
            for (int i = 0; i < result.Length && key.Length > 0; i++)
            {
                result[i] = (char)(result[i] ^ key[i % key.Length]);
            }
            return result;
        }

        public static implicit operator ObscuredString(string value)
        {
            if (value == null)
            {
                return null;
            }
            string key = cryptoKey ?? "";
            return new ObscuredString { currentCryptoKey = key, hiddenValue = Xor(value, key) };
        }

        public static implicit operator string(ObscuredString value)
        {
            return value == null ? null : new string(Xor(new string(value.hiddenValue), value.currentCryptoKey));
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredString o && (string)o == (string)this;
        }

        public override int GetHashCode()
        {
            return ((string)this).GetHashCode();
        }

        public override string ToString()
        {
            return this;
        }
    }

    public class ObscuredIntConverter : JsonConverter<ObscuredInt>
    {
        public override ObscuredInt Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return reader.GetInt32();
        }

        public override void Write(Utf8JsonWriter writer, ObscuredInt value, JsonSerializerOptions options)
        {
            writer.WriteNumberValue((int)value);
        }
    }

    public class ObscuredFloatConverter : JsonConverter<ObscuredFloat>
    {
        public override ObscuredFloat Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return reader.GetSingle();
        }

        public override void Write(Utf8JsonWriter writer, ObscuredFloat value, JsonSerializerOptions options)
        {
            writer.WriteNumberValue((float)value);
        }
    }

    public class ObscuredBoolConverter : JsonConverter<ObscuredBool>
    {
        public override ObscuredBool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return reader.GetBoolean();
        }

        public override void Write(Utf8JsonWriter writer, ObscuredBool value, JsonSerializerOptions options)
        {
            writer.WriteBooleanValue(value);
        }
    }

    public class ObscuredStringConverter : JsonConverter<ObscuredString>
    {
        public override ObscuredString Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return reader.GetString();
        }

        public override void Write(Utf8JsonWriter writer, ObscuredString value, JsonSerializerOptions options)
        {
            writer.WriteStringValue((string)value);
        }
    }
}
