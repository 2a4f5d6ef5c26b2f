/*
 * Static helpers for files and asset building: LZMA compression of one file to another, CRC and
 * MD5 of a file's bytes, splitting '/'-separated paths, rewriting the bundle name in a Unity .meta
 * file, and copying a file packed in the Android app into persistent storage. The compressed
 * layout written by CompressFileLZMA is the one DecompressFileLZMA reads back.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using SevenZip;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

public class Utils
{
    public Utils()
    {

    }

    /// <summary>
    /// LZMA压缩
    /// </summary>
    public static void CompressFileLZMA(string inFile, string outFile)
    {
        SevenZip.Compression.LZMA.Encoder coder = new SevenZip.Compression.LZMA.Encoder();
        using FileStream input = new FileStream(inFile, FileMode.Open);
        using FileStream output = new FileStream(outFile, FileMode.Create);

        // Layout: encoder properties, then the uncompressed length as 8 bytes in this machine's
        // byte order, then the compressed data; the decompressor reads them in this order.
        coder.WriteCoderProperties(output);
        output.Write(BitConverter.GetBytes(input.Length), 0, 8);

        coder.Code(input, output, input.Length, -1, null);
        output.Flush();
        output.Close();
        input.Close();
    }

    /// <summary>
    /// LZMA解压
    /// </summary>
    public static void DecompressFileLZMA(string inFile, string outFile)
    {
        SevenZip.Compression.LZMA.Decoder coder = new SevenZip.Compression.LZMA.Decoder();
        using FileStream input = new FileStream(inFile, FileMode.Open);
        using FileStream output = new FileStream(outFile, FileMode.Create);

        // Read the decoder properties
        byte[] properties = new byte[5];
        // These five property bytes match what the encoder writes before the length.
        input.Read(properties, 0, 5);

        // Read in the decompress file size.
        byte[] fileLengthBytes = new byte[8];
        input.Read(fileLengthBytes, 0, 8);
        // The stored length tells the decoder how many bytes to produce.
        long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);

        coder.SetDecoderProperties(properties);
        coder.Code(input, output, input.Length, fileLength, null);
        output.Flush();
        output.Close();
        input.Close();
    }

    /// <summary>
    /// 计算CRC
    /// </summary>
    public static uint CalcCRC(string pathName)
    {
        // The whole file is read into memory before the checksum is taken.
        byte[] buffer = File.ReadAllBytes(pathName);
        return CRC.CalculateDigest(buffer, 0, (uint) buffer.Length);
    }



    /// <summary>
    /// 检查文件的文件夹层级
    /// </summary>
    public static void CheckFileDirectory(string path)
    {
        // Prepares for writing a new file at path: any existing file there is deleted and its
        // parent folders are created.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        string directory = GetDirectoryByPath(path);

        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
    }

    public static string GetDirectoryByPath(string path)
    {
        string str = string.Empty;
        // Only '/' separates parts: "a/b/c.txt" gives "a/b/", and a path without '/' gives an
        // empty string.
        string[] arr = path.Split('/');
        for (int i = 0; i < arr.Length - 1; i++)
        {
            str = str + arr[i] + "/";
        }
        return str;
    }

    public static string GetFullNameByPath(string path)
    {
        string[] arr = path.Split('/');
        return arr[arr.Length - 1];
    }

    public static string GetNameByPath(string path, bool isFolder = false)
    {
        string str = string.Empty;
        string[] arr = path.Split('/');
        string name = arr[arr.Length - 1];

        if (isFolder)
        {
            str = name;
        }
        else
        {
            // The last dot-separated part is dropped: "x/c.tar.gz" gives "c.tar", and a name with
            // no dot gives an empty string.
            string[] nameParts = name.Split('.');
            for (int i = 0; i < nameParts.Length - 1; i++)
            {
                str = str + (i > 0 ? "." : string.Empty) + nameParts[i];
            }
        }

        return str;
    }


    /// <summary>
    /// 设置AssetBundle的name
    /// </summary>
    public static void SetAssetBundleName(string path, string name)
    {
        string metaPath = path + ".meta";

        List<string> lines = File.ReadAllLines(metaPath, Encoding.Default).ToList();

        for (int i = 0; i < lines.Count; i++)
        {
            // Every line containing the key is replaced whole, at two-space indent; other lines
            // are kept as read.
            if (lines[i].Contains("assetBundleName:"))
            {
                lines[i] = string.Format("  assetBundleName: {0}", name);
            }
        }

        FileInfo fileInfo = new FileInfo(metaPath);
        // Clears a read-only flag so the write below can replace the file.
        fileInfo.Attributes = FileAttributes.Normal;

        // Lines are rejoined with CRLF whatever line breaks the file used before.
        string content = string.Join("\r\n", lines.ToArray());

        File.WriteAllText(metaPath, content, Encoding.Default);
    }

    /// <summary>
    /// 复制安卓资源包到可读写目录
    /// </summary>
    public static bool CopyAsset(string name)
    {
        string path = Application.persistentDataPath + "/" + name;

        // Files in an Android package sit inside the APK, so they are read through a jar:file URL
        // to its assets folder and then written out as plain bytes.
        WWW w = new WWW("jar:file://" + Application.dataPath + "!/assets/" + name);
        bool waiting = true;
        while (waiting)
        {
            if (w.isDone)
            {
                File.WriteAllBytes(path, w.bytes);
                waiting = false;
                Debug.LogWarning("Copy complete " + name);
                return true;
            }
        }

        return false;
    }

    // Hash a file and return the hash as
    // a 32 character hexadecimal string.
    public static string CalcMD5(string fileName)
    {
        try
        {
            FileStream file = new FileStream(fileName, FileMode.Open);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // Two lowercase hex digits per byte of the 16-byte digest.
                sb.Append(retVal[i].ToString("x2"));
            }

            return sb.ToString();
        }
        catch (Exception ex)
        {
            // Any failure, such as a missing file, is rethrown as a plain Exception carrying only
            // the original message.
            throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }
}
