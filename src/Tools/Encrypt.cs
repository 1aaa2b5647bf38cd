/*
 * Turns a string into cipher text and back in up to two layers: DES with a key string, then RSA
 * with the public half of an XML key file, each layer used only when its setting passes
 * Function.CheckValiable. Encryption applies DES first and RSA second, and decryption undoes them
 * in reverse order, so both sides must see the same SystemParameter values. The public pair of
 * methods feeds those values in; the private helpers each return Base64 text or the decoded UTF-8
 * string.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;


namespace velsavio.UserCenter.Tools
{
    /// <summary>
    /// 加密算法
    /// </summary>
    public class Encrypt
    {
        public string EncryptString(string Str)
        {
            // Passport cookies go through here, with the key and key-file path taken from
            // SystemParameter on every call.
            return EncryptString(Str,SystemParameter.EncryptKeyValue, SystemParameter.PrivateKeyFilePath);
        }
        public string DecryptString(string Str)
        {
            return DecryptString(Str, SystemParameter.EncryptKeyValue, SystemParameter.PrivateKeyFilePath);
        }

        /// <summary>
        /// 可以使用Des加密方式和RSA交错加密算法将字符串加密（后者是前者的升级版）
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <returns></returns>
        ///<param name="keyvalue">加密密钥信息，16位长度</param>
        ///<param name="privatekeyfilepath">RSA加密算法的私钥文件路径</param>
        private string EncryptString(string str,string keyvalue, string privatekeyfilepath)
        {
            string Retstr = str;
            // Input that fails CheckValiable is returned unchanged, as is any input when neither
            // setting is valid.
            if(Function.CheckValiable(str))
            {
                if (Function.CheckValiable(keyvalue))
                    Retstr = DesEncrypt(Retstr,keyvalue, keyvalue);//使用DecE加密方式
                if (Function.CheckValiable(privatekeyfilepath))
                {
                    //读取私钥文件，从中提取RSA公钥加密信息
                    string Privatekey = FObject.ReadFile(Function.GetRealFile(privatekeyfilepath));
                    // Capturing the text from <Modulus> to </Exponent> keeps only the modulus and
                    // exponent, which are rewrapped as RSAKeyValue XML to form the public key.
                    // Without Singleline the dot stops at line breaks, so that span must lie on
                    // one line; a file with no match makes mc[0] throw.
                    Regex re = new Regex("<Modulus>(.*?)</Exponent>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    MatchCollection mc = re.Matches(Privatekey);
                    string pubkey= "<RSAKeyValue><Modulus>"+mc[0].Groups[1].Value+"</Exponent></RSAKeyValue>";
                    // RSA encrypts the DES layer's Base64 text; with PKCS#1 v1.5 padding the input
                    // may be at most the key size in bytes minus 11, e.g. 117 bytes for a 1024-bit
                    // key.
                    Retstr = RSAEncrypt(pubkey, Retstr);//使用RSA加密方式
                }
            }
            return Retstr;
        }

        /// <summary>
        /// 也可以对之前的可以使用Des加密方式或RSA交错加密算法加密的字符串进行解密
        /// </summary>
        /// <param name="str">需要解密的字符串</param>
        /// <returns></returns>
        ///<param name="keyvalue">加密密钥信息，16位长度</param>
        ///<param name="privatekeyfilepath">RSA加密算法的私钥文件路径</param>
        private string DecryptString(string str,string keyvalue, string privatekeyfilepath)
        {
            string Retstr = str;
            if(Function.CheckValiable(str))
            {
                // Order is reversed from EncryptString: the RSA layer is removed first, using the
                // full private key from the file, then the DES layer.
                if(Function.CheckValiable(privatekeyfilepath))
                {
                    //读取私钥文件进行解密
                    string Privatekey = FObject.ReadFile(Function.GetRealFile(privatekeyfilepath));
                    Retstr = RSADecrypt(Privatekey, Retstr);//使用RSA解密方法
                }

                if (Function.CheckValiable(keyvalue))
                {
                    Retstr = DesDecrypt(Retstr, keyvalue);//使用DecE解密方式
                }
            }
            return Retstr;
        }

        /// <summary>
        /// 使用Des加密方式加密字符串
        /// </summary>
        /// <param name="pToEncrypt">要加密的字符串</param>
        /// <param name="sKey">加密密钥</param>
        /// <returns></returns>
        private string DesEncrypt(string pToEncrypt, string sKey,string sIV)
        {
            // DES needs the UTF-8 bytes of sKey and sIV to be exactly 8 bytes each, or the Key and
            // IV setters throw. For example "12|bob|Bob" is 10 bytes, pads to 16 bytes of cipher
            // text and becomes 24 Base64 characters.
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);

            des.Key = Encoding.UTF8.GetBytes(sKey);
            des.IV = Encoding.UTF8.GetBytes(sIV);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// 使用Des加密方式解密字符串
        /// </summary>
        /// <param name="pToDecrypt">已Des加密方式加密过的字符串</param>
        /// <param name="sKey">加密密钥</param>
        /// <returns></returns>
        private string DesDecrypt(string pToDecrypt, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // The input must be valid Base64 holding whole 8-byte blocks, otherwise
            // FromBase64String or FlushFinalBlock throws.
            byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);
            des.Key = Encoding.UTF8.GetBytes(sKey);
            des.IV = Encoding.UTF8.GetBytes(sKey);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            ms.Close();
            cs.Close();
            // MemoryStream.ToArray still works after Close, so reading the bytes after both
            // streams are closed returns the full plaintext.
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        /// <summary>
        /// RSA加密算法，用于加密字符串，其用到的私钥 PrivateKey可以存到文件中
        /// </summary>
        /// <param name="xmlPublicKey">公钥字串</param>
        /// <param name="m_strEncryptString">等待加密的字符串</param>
        /// <returns>经过加密的字符串</returns>
        private string RSAEncrypt(string xmlPublicKey, string m_strEncryptString)
        {
            try
            {
                RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
                provider.FromXmlString(xmlPublicKey);
                byte[] bytestoencrypt = Encoding.UTF8.GetBytes(m_strEncryptString);
                // false selects PKCS#1 v1.5 padding rather than OAEP; RSADecrypt passes the same
                // flag so the two sides match.
                byte[] ciphertext = provider.Encrypt(bytestoencrypt, false);
                return Convert.ToBase64String(ciphertext);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// RSA解密算法，用于解密字符串，其用到的私钥 PrivateKey可以存到文件中
        /// </summary>
        /// <param name="xmlPrivateKey"> 私钥字串</param>
        /// <param name="m_strDecryptString">需要解密的字符串</param>
        /// <returns>解密后的字符串</returns>
        private string RSADecrypt(string xmlPrivateKey, string m_strDecryptString)
        {
            try
            {
                RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
                provider.FromXmlString(xmlPrivateKey);
                byte[] bytestodecrypt = Convert.FromBase64String(m_strDecryptString);
                // Decrypt needs the private parts of the key, which is why the whole file contents
                // are loaded here rather than the trimmed public key used for encryption.
                byte[] plaintext = provider.Decrypt(bytestodecrypt, false);
                return Encoding.UTF8.GetString(plaintext);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
