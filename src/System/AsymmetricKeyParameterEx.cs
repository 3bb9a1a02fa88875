using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;

namespace System
{
    public static class AsymmetricKeyParameterEx
    {
        /// <summary>
        /// The key in PEM form, as PackFile reads it back.
        /// </summary>
        public static string ToPEMString(this AsymmetricKeyParameter key)
        {
            using (var writer = new StringWriter())
            {
                new PemWriter(writer).WriteObject(key);
                return writer.ToString();
            }
        }
    }
}
