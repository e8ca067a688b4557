/*
 * Encrypts and decrypts whole streams with Rijndael in CBC mode, using 128-bit blocks and keys and
 * zero padding. The key is a Base64 string that must decode to 16 bytes, and the same bytes serve
 * as key and IV. Both methods rewind input and output before and after their work, so callers can
 * read the result from the start.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.IO;

public class MyCrypt : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
    }

    const int BLOCK_SIZE = 128;
    const int KEY_SIZE = 128;
    const int BLOCK_SIZE_BYTES = 16;

    public static void Encrypt(Stream input, Stream output, String key)
    {
        // A null key, or one that decodes to any length other than 16 bytes, throws
        // ArgumentNullException. Text that is not valid Base64 throws FormatException from the
        // decode.
        if (key == null || Convert.FromBase64String(key).Length != BLOCK_SIZE_BYTES)
        {
            throw new ArgumentNullException("Key");
        }

        input.Position = 0;
        output.Position = 0;

        RijndaelManaged rm = new RijndaelManaged();
        rm.Mode = CipherMode.CBC;
        // Zero padding rounds up to whole 16-byte blocks. A 20-byte input encrypts to 32 bytes and
        // decrypts back to 32, the last 12 being zeros.
        rm.Padding = PaddingMode.Zeros;        
        rm.BlockSize = BLOCK_SIZE;
        rm.KeySize = KEY_SIZE;
        rm.Key = Convert.FromBase64String(key);
        rm.IV = Convert.FromBase64String(key);
        ICryptoTransform transform = rm.CreateEncryptor();

        CryptoStream cs = new CryptoStream(output, transform, CryptoStreamMode.Write);

        byte[] aux = new byte[input.Length];
        input.Read(aux, 0, aux.Length);
        cs.Write(aux, 0, aux.Length);

        cs.FlushFinalBlock();
        input.Position = 0;
        output.Position = 0;
    }
    public static Stream Decrypt(Stream input, Stream output, String key)
    {
        if (key == null || Convert.FromBase64String(key).Length != BLOCK_SIZE_BYTES)
        {
            throw new ArgumentNullException("Key");
        }
        
        input.Position = 0;
        output.Position = 0;

        RijndaelManaged rm = new RijndaelManaged();
        rm.Mode = CipherMode.CBC;
        rm.Padding = PaddingMode.Zeros;
        rm.BlockSize = BLOCK_SIZE;
        rm.KeySize = KEY_SIZE;
        rm.Key = Convert.FromBase64String(key);
        rm.IV = Convert.FromBase64String(key);

        
        ICryptoTransform transform = rm.CreateDecryptor();
        CryptoStream cs = new CryptoStream(input, transform, CryptoStreamMode.Read);
        byte[] buffer = new byte[1024];

        int bytesRead;
        // Reads decrypted data through the CryptoStream in 1024-byte chunks until it returns zero.
        while ((bytesRead = cs.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, bytesRead);
        }

        input.Position = 0;
        output.Position = 0;

        return output;
    }

    /// <summary>
    /// Makes a random 16-byte value, Base64-encodes it into the form Encrypt and Decrypt accept as
    /// a key, and copies it to the clipboard through a TextEditor.
    /// </summary>
    static public void GenerateKeyToClipboard()
    {
        RijndaelManaged rd = new RijndaelManaged();
        rd.BlockSize = BLOCK_SIZE;
        rd.GenerateIV();

        TextEditor textEditor = new TextEditor();
        textEditor.text = Convert.ToBase64String(rd.IV);
        textEditor.SelectAll();
        textEditor.Copy();
    }
}
