// Stand-in for the Anti-Cheat Toolkit: a float kept obscured in memory, and preferences stored in
// PlayerPrefs under obscured keys and values, so a plain key written by hand unlocks nothing.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat
    {
        static readonly System.Random keys = new System.Random();
        [SerializeField] int key, hidden;

        public static implicit operator ObscuredFloat(float value)
        {
            int key = keys.Next(1, int.MaxValue);
            return new ObscuredFloat { key = key, hidden = BitConverter.SingleToInt32Bits(value) ^ key };
        }

        public static implicit operator float(ObscuredFloat value) => BitConverter.Int32BitsToSingle(value.hidden ^ value.key);
        public override string ToString() => ((float)this).ToString();
    }

    public static class ObscuredPrefs
    {
        static readonly byte[] secret = Encoding.UTF8.GetBytes("ObscuredPrefs");

        static string Obscure(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= secret[i % secret.Length];
            return Convert.ToBase64String(bytes);
        }

        static string Plain(string text)
        {
            var bytes = Convert.FromBase64String(text);
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= secret[i % secret.Length];
            return Encoding.UTF8.GetString(bytes);
        }

        public static bool HasKey(string key) => PlayerPrefs.HasKey(Obscure(key));
        public static void SetInt(string key, int value) => PlayerPrefs.SetString(Obscure(key), Obscure(key + value));
        public static void SetBool(string key, bool value) => SetInt(key, value ? 1 : 0);

        public static int GetInt(string key, int defaultValue = 0)
        {
            try
            {
                var value = Plain(PlayerPrefs.GetString(Obscure(key)));
                return value.StartsWith(key) ? int.Parse(value.Substring(key.Length)) : defaultValue;
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }
    }
}
