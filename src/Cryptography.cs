/*
 * Encrypts a string with AES-256 in CBC mode with PKCS7 padding, and decrypts it again.
 * EncryptAesBase64 turns the text into UTF-8 bytes. EncryptAes makes a random 16-character IV with
 * CreatePassword and runs the bytes through a CryptoStream, and the result is Base64-encoded.
 * DecryptAesBase64 decodes the Base64 and decrypts it with the same fixed key and the caller's IV,
 * then trims the zero bytes left after the plaintext. The IV is returned separately and not
 * embedded in the ciphertext, so callers must store it with the Base64 to decrypt later.
 */
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;
namespace TelvaBex
{
    public class Cryptography
    {

        /// <summary>
        /// 暗号化用のキー
        /// </summary>
        private static readonly string LogPrefix = "<Cryptography> ";
        /// <summary>
        /// Used as raw UTF-8 bytes for the key; with KeySize 256 it must encode to exactly 32
        /// bytes, or CreateEncryptor and CreateDecryptor reject it.
        /// </summary>
        private static readonly string EncryptKey = "YOUR_32_CHAR_ENCRYPTION_KEY_HERE";
        /// <summary>
        /// Length of the IV string; every character of PasswordChars is one UTF-8 byte, so 16
        /// characters give the 16-byte IV that BlockSize 128 requires.
        /// </summary>
        private static readonly int EncryptPasswordCount = 16;
        private static readonly string PasswordChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private static readonly int PasswordCharsLength = PasswordChars.Length;

        public static void EncryptAesBase64(string json, out string iv, out string base64)
        {
            byte[] buf;

            EncryptAes(Encoding.UTF8.GetBytes(json), out iv, out buf);
            base64 = System.Convert.ToBase64String(buf);
        }

        public static void DecryptAesBase64(string base64, string iv, out string json)
        {
            byte[] buf;

            DecryptAes(System.Convert.FromBase64String(base64), iv, out buf);
            // The buffer from DecryptAes is as long as the ciphertext, so the bytes past the
            // plaintext are zero and are trimmed here; zero characters at either end of the text
            // itself would be removed too.
            json = Encoding.UTF8.GetString(buf).Trim('\0');
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="src">変更元文字列</param>
        /// <param name="iv">初期化ベクトル</param>
        /// <param name="dst">変更先文字列</param>
        private static void EncryptAes(byte[] src, out string iv, out byte[] dst)
        {
            // 初期ベクトルをランダム生成
            iv = CreatePassword(EncryptPasswordCount);

            dst = null;

            // AES の初期化
            using (var managed = new RijndaelManaged())
            {
                managed.Padding = PaddingMode.PKCS7;
                managed.Mode = CipherMode.CBC;
                managed.KeySize = 256;
                managed.BlockSize = 128;

                // キーと初期ベクトルを UTF8 文字列からバイト配列へ変換
                var key = Encoding.UTF8.GetBytes(EncryptKey);
                var ivBuf = Encoding.UTF8.GetBytes(iv);

                using (ICryptoTransform encryptor = managed.CreateEncryptor(key, ivBuf))
                using (MemoryStream mStream = new MemoryStream())
                using (CryptoStream cStream = new CryptoStream(mStream, encryptor, CryptoStreamMode.Write))
                {
                    // 暗号化データを出力
                    cStream.Write(src, 0, src.Length);
                    // Writes the last block with its PKCS7 padding; without it the final block
                    // would be missing from mStream. Example: a 20-byte input becomes 32 bytes of
                    // ciphertext, and a 16-byte input also becomes 32, because a full block of
                    // padding is added.
                    cStream.FlushFinalBlock();
                    dst = mStream.ToArray();
                }
            }
        }

        /// <summary>
        /// 復号化
        /// </summary>
        /// <param name="src">変更元文字列</param>
        /// <param name="iv">初期化ベクトル</param>
        /// <param name="dst">変更先文字列</param>
        private static void DecryptAes(byte[] src, string iv, out byte[] dst)
        {
            // 変更先文字列のメモリ領域確保
            dst = new byte[src.Length];
            // AES の初期化
            using (var managed = new RijndaelManaged())
            {
                managed.Padding = PaddingMode.PKCS7;
                managed.Mode = CipherMode.CBC;
                managed.KeySize = 256;
                managed.BlockSize = 128;

                // キーと初期ベクトルを UTF8 文字列からバイト配列へ変換
                var key = Encoding.UTF8.GetBytes(EncryptKey);
                var ivBuf = Encoding.UTF8.GetBytes(iv);
                using (ICryptoTransform decryptor = managed.CreateDecryptor(key, ivBuf))
                using (MemoryStream mStream = new MemoryStream(src))
                using (CryptoStream cStream = new CryptoStream(mStream, decryptor, CryptoStreamMode.Read))
                {
                    // Reads to the end of the plaintext (one Read may return only part of it); the
                    // bytes past the plaintext stay zero.
                    cStream.ReadAtLeast(dst, dst.Length, false);
                }
            }
        }

        /// <summary>
        /// パスワード生成
        /// </summary>
        /// <param name="count">生成する文字列の長さ</param>
        /// <returns>生成された文字列</returns>
        private static string CreatePassword(int count)
        {
            var builder = new StringBuilder(count);
            using (var rng = RandomNumberGenerator.Create())
            {
                var randomBytes = new byte[count];
                rng.GetBytes(randomBytes);
                for (int i = count - 1; i >= 0; i--)
                {
                    // Maps each random byte onto one of the 62 characters by remainder; e.g. byte
                    // 200 gives 200 % 62 = 14, the character 'e'.
                    var n = randomBytes[i] % PasswordCharsLength;
                    builder.Append(PasswordChars[n]);
                }
            }
            return builder.ToString();
        }

        [Conditional("UNITY_EDITOR")]
        [Conditional("DEVELOPMENT_BUILD")]
        private static void LogFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogFormat(LogPrefix + format, args);
        }
    }

}
