using System;
using System.Text;
using System.Security.Cryptography;

namespace DataTransfer.Crypt
{
    /// <summary>
    /// Encrypts with the remote public key and decrypts with the local private key. Until
    /// KeyRemotePublic is set, Encrypt uses the remote provider's own generated key.
    /// </summary>
    class Cryptography
    {
        /// <summary>
        /// false selects PKCS#1 v1.5 padding. With a 1024-bit key, one call takes at most 128 - 11
        /// = 117 bytes.
        /// </summary>
        private const bool DoOAEP_Padding = false;
        private string m_KeyLocalPublic = null;
        private int m_BitStrength = 0;
        RSACryptoServiceProvider g_RSAProviderLocal = null;
        RSACryptoServiceProvider g_RSAProviderRemote = null;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_BitStrength">Stored bit strength value.</param>
        public Cryptography(int _BitStrength)
        {
            this.m_KeyLocalPublic = null;
            this.m_BitStrength = _BitStrength;
            this.g_RSAProviderLocal = new RSACryptoServiceProvider(_BitStrength);
            this.g_RSAProviderRemote = new RSACryptoServiceProvider();
            // ToXmlString(false) exports only the public parameters, so this string carries no
            // private key.
            this.m_KeyLocalPublic = this.g_RSAProviderLocal.ToXmlString(false);
        }

        //Encrypts string
        public string Encrypt(ref string RawText)
        {
            //Convert String To Byte Array for encryption
            byte[] PlainTextAsBytes = Encoding.ASCII.GetBytes(RawText);
            // Non-ASCII characters became '?' in PlainTextAsBytes, so Decrypt returns them as '?'.
            byte[] EncryptedData = g_RSAProviderRemote.Encrypt(PlainTextAsBytes, DoOAEP_Padding);

            // Base64 keeps every byte of the cipher text, so it can be decrypted again.
            return Convert.ToBase64String(EncryptedData);
        }

        public byte[] Encrypt(ref Byte[] ByteBuff) //Encrypt Bytes
        {
            return g_RSAProviderRemote.Encrypt(ByteBuff, DoOAEP_Padding);
        }

        /// <summary>
        /// Decrypt String
        /// </summary>
        /// <param name="EncrypedData">Encrypted Data to decrypt.</param>
        /// <returns>Decrypted data.</returns>
        public string Decrypt(ref String EncrypedData)
        {
            // Throws FormatException if the input is not valid Base64.
            Byte[] EncryptedDataArray = Convert.FromBase64String(EncrypedData);

            //Decrypt and Convert Back to String
            return Encoding.ASCII.GetString(g_RSAProviderLocal.Decrypt(EncryptedDataArray, DoOAEP_Padding));

        }

        /// <summary>
        /// Decrypt Bytes
        /// </summary>
        /// <param name="ByteBuff">Encrted byte buffer.</param>
        /// <returns>Decryptoed bytes/</returns>
        public byte[] Decrypt(ref Byte[] ByteBuff)
        {
            return g_RSAProviderLocal.Decrypt(ByteBuff, DoOAEP_Padding);
        }

        public int BitStrength
        {
            get { return m_BitStrength; }
        }

        public string KeyRemotePublic
        {
            set { g_RSAProviderRemote.FromXmlString(value); }
        }

        public string KeyLocalPublic
        {
            get { return m_KeyLocalPublic; }
            set { this.m_KeyLocalPublic = value; }
        }
    } //End class
}
