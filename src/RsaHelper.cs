/*
 * Signs and verifies data with RSA over SHA-512. VerifyFileSignature reads a whole file into
 * memory and loads an RSA key from its XML form. It keeps only the public part and checks a Base64
 * signature against the file bytes. HashAndSignBytes produces such a signature from a stream with
 * a key that includes the private part.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace DoNotSpy11
{
    internal class RsaHelper
    {
        /// <summary>
        /// Static so the catch block can close it; all calls share this one field.
        /// </summary>
        static Stream _inputSteam;

        private static byte[] ReadFully(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        
        public static bool VerifyFileSignature(string base64Signature, string filePath,
            string rsaKeyPublicAndPrivate)
        {

            var verified = false;
            try
            {
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException("File not found!");
                }
                // The stream is not in a using block, so it is closed explicitly after reading and
                // again in the catch.
                _inputSteam = File.OpenRead(filePath); // open the file stream
                var filebytes = ReadFully(_inputSteam);

                _inputSteam.Close();
                var rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(rsaKeyPublicAndPrivate);
                // Passing false exports only modulus and exponent, so verification uses the public
                // key even when the XML also holds private parts.
                var publicKey = rsa.ExportParameters(false);
                // Malformed Base64 makes Convert.FromBase64String throw FormatException, which
                // reaches the caller after the stream is closed. A well-formed signature that does
                // not match just leaves the result false.
                if (VerifySignedHash(filebytes, Convert.FromBase64String(base64Signature), publicKey))
                {
                    // file is which was signed by the publisher so trust it ..
                    verified = true;
                }
            }
            catch (Exception)
            {
                _inputSteam?.Close();
                throw;
            }
            return verified;
        }

        public static byte[] HashAndSignBytes(Stream dataStream, RSAParameters key)
        {
            try
            {
                // Rewinds the stream so the whole of it is signed even if it was read before; this
                // needs a seekable stream.
                dataStream.Position = 0;
                var rSaCryptoServiceProvider = new RSACryptoServiceProvider();
                rSaCryptoServiceProvider.ImportParameters(key);
                var signedData = rSaCryptoServiceProvider.SignData(dataStream, new SHA512CryptoServiceProvider());
                return signedData;
            }

            catch (CryptographicException cryptoException)
            {
                Console.WriteLine(cryptoException.Message);
                throw;
            }
        }

        public static bool VerifySignedHash(byte[] dataToVerify, byte[] signedData, RSAParameters key)
        {
            try
            {
                var rSaCryptoServiceProvider = new RSACryptoServiceProvider();
                rSaCryptoServiceProvider.ImportParameters(key);
                // Returns false for a signature that does not match. A CryptographicException,
                // such as one raised by an unusable key, is written to the console and rethrown.
                return rSaCryptoServiceProvider.VerifyData(dataToVerify, new SHA512CryptoServiceProvider(),
                    signedData);
            }

            catch (CryptographicException cryptoException)
            {
                Console.WriteLine(cryptoException.Message);
                throw;
            }
        }
    }
}
