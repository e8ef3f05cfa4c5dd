/*
 * Encrypts strings to Base64 text and back with Rijndael in ECB mode and PKCS7 padding, using a
 * key made from a fixed string. Decrypt reverses Encrypt only because both use the same key bytes,
 * mode and padding.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class EncryptDecrypt : MonoBehaviour
{
    public static string Encrypt(string stringToEncrypt)
    {
        // Rijndael accepts only 16, 24 or 32 byte keys; this UTF-8 string gives 32 bytes.
        byte[] keyArray 			= Encoding.UTF8.GetBytes("YOUR_32_CHARACTER_ENCRYPTION_KEY");
        byte[] encryptedArray	 	= Encoding.UTF8.GetBytes(stringToEncrypt);

        RijndaelManaged rDel 		= new RijndaelManaged();
        rDel.Key 					= keyArray;
        rDel.Mode 					= CipherMode.ECB;
        // PKCS7 pads to the 16-byte block, so a 5-byte input becomes 16 bytes, or 24 Base64
        // characters.
        rDel.Padding 				= PaddingMode.PKCS7;

        ICryptoTransform transform 	= rDel.CreateEncryptor();
        byte[] resultArray 			= transform.TransformFinalBlock(encryptedArray, 0, encryptedArray.Length);

        return System.Convert.ToBase64String(resultArray, 0, resultArray.Length); //return it
    }


    public static string Decrypt(string stringToDecrypt)
    {
        byte[] keyArray = System.Text.Encoding.UTF8.GetBytes("YOUR_32_CHARACTER_ENCRYPTION_KEY");
        // Input that is not valid Base64 throws a FormatException here.
        byte[] toEncryptArray = System.Convert.FromBase64String(stringToDecrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform transform = rDel.CreateDecryptor();
        byte[] resultArray = transform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        return Encoding.UTF8.GetString(resultArray); //return it
    }
}
