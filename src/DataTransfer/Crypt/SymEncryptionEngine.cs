using System;
using System.Text;
using System.Security.Cryptography;

namespace DataTransfer.Crypt
{
    /// <summary>
    /// Symmetric encryption for the messages that follow the handshake. The key is plain ASCII
    /// text, so it can travel inside the RSA-encrypted "ok:" message.
    /// </summary>
    class SymEncryptionEngine
    {
        private const string g_KeyChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private string m_Key;
        private Aes g_Aes;

        /// <summary>
        /// Makes a new random key of KeyLength characters.
        /// </summary>
        public SymEncryptionEngine(int KeyLength)
        {
            byte[] RandomBytes = new byte[KeyLength];
            new RNGCryptoServiceProvider().GetBytes(RandomBytes);

            StringBuilder NewKey = new StringBuilder(KeyLength);
            foreach (byte b in RandomBytes)
                NewKey.Append(g_KeyChars[b % g_KeyChars.Length]);

            SetKey(NewKey.ToString());
        }

        /// <summary>
        /// Uses the key that the other side sent.
        /// </summary>
        public SymEncryptionEngine(string Key)
        {
            SetKey(Key);
        }

        public string Key
        {
            get { return m_Key; }
        }

        /// <summary>
        /// Encrypts the bytes; each message gets its own IV, sent in front of the cipher text.
        /// </summary>
        public byte[] Encrypt(ref byte[] ByteBuff)
        {
            lock (g_Aes)
            {
                g_Aes.GenerateIV();
                byte[] Cipher = g_Aes.CreateEncryptor().TransformFinalBlock(ByteBuff, 0, ByteBuff.Length);

                byte[] Result = new byte[g_Aes.IV.Length + Cipher.Length];
                Array.Copy(g_Aes.IV, Result, g_Aes.IV.Length);
                Array.Copy(Cipher, 0, Result, g_Aes.IV.Length, Cipher.Length);
                return Result;
            }
        }

        /// <summary>
        /// Decrypts what Encrypt made with the same key. Throws a CryptographicException when the
        /// bytes were not made so.
        /// </summary>
        public byte[] Decrypt(byte[] ByteBuff)
        {
            lock (g_Aes)
            {
                byte[] IV = new byte[g_Aes.BlockSize / 8];
                if (ByteBuff.Length < IV.Length)
                    throw new CryptographicException("Message is shorter than its IV");

                Array.Copy(ByteBuff, IV, IV.Length);
                return g_Aes.CreateDecryptor(g_Aes.Key, IV).TransformFinalBlock(ByteBuff, IV.Length, ByteBuff.Length - IV.Length);
            }
        }

        private void SetKey(string Key)
        {
            m_Key = Key;
            g_Aes = Aes.Create();
            // The text key is hashed into the 256 bit key that the cipher needs.
            g_Aes.Key = new SHA256Managed().ComputeHash(Encoding.ASCII.GetBytes(Key));
        }
    }
}
