using System;
using System.Security.Cryptography;
using System.Text;

namespace Alvovio.Diag.Framework
{
    public class SdSigCheck
    {
        private const string PUBLIC_KEY = "<RSAKeyValue><Modulus>wtnKg8c4LWsDMiFj7FUU11IfFuMhqICwDFm+kWau2dur2DwPGariNq1t0/HO7hNNAWpS14JzLmICVe6zkesWxgs0Vg9uPBMRdYp9SbNRStePvY2UiFI5eegayJAl9fzJuiMgw/H5H4wcvph3GK20PZ5Gejwun9EhwUYM7ZHhycoDWx0Tlfziqwz/MMWsZ/1AiLEfprR54klQSurGs16VeAdtI7B/U9Td54/ldejftjNUhegoFJcjtoV4dJHfLuYJRWpLT8L2pUspWdDzJSyZb/2H3KrJLf7pEQop1ZORD8tSysYjsxWSXLMjyHFjjURUO2u3SuaOHIjuL8+bK0ek6b32n3DQ3cOLPDX66yPrINcxyjAAh88J9VGSShJRAjPMcA68SzFOUI1FWQ3hpxsQOObeiNdCGKng7V1lVmsuoT4rIHlIgR9KeH+on4/08IrfQ8yBlepEB9Ocz1T650Ga1nqKF9yn3YQFR1RpNHd0/VWFM4kcVpHeWgkmktGMDg87+qf4ITJhTNN93mstJ7W3/I16sB6SKUwqkNmVZ1ih4/UQwI+ed+X/myRKINgm5BH1movn2BdsSCFkHmuqdUDEMdFayc7XVBMer717xAFubsjjUPwJEU3E/+F8jumVE/RQih/i62K9lTKhxB9qpxIa6tHWwvMLQMM7xWTaRJEUv1c=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Verify the signature appended to the data.
        /// Data expected in the following format:
        /// &lt;data to be tested&gt;\n&lt;base64 4096-bit digital signature&gt;
        /// </summary>
        /// <param name="encoding">Decoding used to convert data to string</param>
        /// <returns>For valid signature returns true</returns>
        public static bool VerifySignature(string data, Encoding encoding)
        {
            // The signature is everything after the last newline, so the signed data may itself
            // contain newlines. The encoding argument is not used.
            int split = data.LastIndexOf('\n');
            if (split < 0)
            {
                return false;
            }
            // The newline itself belongs to neither part, so it is not part of the signed data.
            return CheckSig(data.Substring(0, split), data.Substring(split + 1));
        }

        /// <summary>
        /// Verify the signature appended to the data.
        /// {data}&lt;cipherhash&gt;
        /// </summary>
        /// <param name="data"></param>
        /// <returns>For valid signature returns true</returns>
        private static bool CheckSig(string data, string cipherhash)
        {
            // Text that is not valid Base64 throws FormatException, which reaches the caller.
            return CheckSig(data, Convert.FromBase64String(cipherhash));
        }

        private static bool CheckSig(string data, byte[] cipherhash)
        {
            RSACryptoServiceProvider rsaDecryptor = new RSACryptoServiceProvider();
            rsaDecryptor.FromXmlString(PUBLIC_KEY);
            // The signed bytes are always the UTF-8 bytes of the data, with a SHA-1 digest.
            return rsaDecryptor.VerifyData(Encoding.UTF8.GetBytes(data), new SHA1CryptoServiceProvider(), cipherhash);
        }
    }
}
