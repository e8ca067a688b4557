/*
 * Packs a folder tree into a password-protected zip archive and unpacks one back into a folder,
 * using SharpZipLib. DirZip opens the output stream and hands it to CompressFolder. That method
 * writes each file of one folder as an entry, then recurses into each subfolder with the same
 * offset, so entry names stay relative to the root folder. DirUnzip walks the archive's entries,
 * skipping folders and any entry whose resolved path leaves the target folder, and writes each
 * remaining file out.
 */
using UnityEngine;
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

public class MyZip : MonoBehaviour
{
    public static void DirZip(string outPathname, string password, string folderName)
    {
        using FileStream fsOut = File.Create(outPathname);
        ZipOutputStream zipStream = new ZipOutputStream(fsOut);
        // Level 3 on SharpZipLib's 0 to 9 scale trades some size for speed.
        zipStream.SetLevel(3);
        zipStream.Password = password;
        // Characters to cut from each full file path to get its entry name, separator included;
        // for C:\data (7 characters) the offset is 8, so C:\data\sub\a.txt becomes sub\a.txt.
        int folderOffset = folderName.Length + (folderName.EndsWith("\\") ? 0 : 1);
        CompressFolder(folderName, zipStream, folderOffset);
        // Owning the stream makes Close also close fsOut after writing the archive's central
        // directory; the using declaration then disposes it again.
        zipStream.IsStreamOwner = true;
        zipStream.Close();
    }
    private static void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset)
    {
        string[] files = Directory.GetFiles(path);

        foreach (string filename in files)
        {
            //先對file 塑造出ZipEntry以符合規格
            FileInfo fi = new FileInfo(filename);
            string entryName = filename.Substring(folderOffset);
            // CleanName turns backslashes into the forward slashes that zip entry names use.
            entryName = ZipEntry.CleanName(entryName);
            ZipEntry newEntry = new ZipEntry(entryName);
            newEntry.DateTime = fi.LastWriteTime; newEntry.Size = fi.Length;
            zipStream.PutNextEntry(newEntry);           //一定要先對zipStream放入newEntry建構出基本資料結構
            //再來就是對Buffer寫入資料，然後新增File於該ZipStream中
            byte[] buffer = new byte[4096];
            using (FileStream streamReader = File.OpenRead(filename))
            {
                StreamUtils.Copy(streamReader, zipStream, buffer);
            }
            zipStream.CloseEntry();
        }

        // Folders without files add no entry of their own, so empty folders are not kept in the
        // archive.
        string[] folders = Directory.GetDirectories(path);

        foreach (string folder in folders)
        {
            CompressFolder(folder, zipStream, folderOffset);
        }
    }

    public static void DirUnzip(string archiveFilenameIn, string password, string outFolder)
    {
        ZipFile zf = null;

        try
        {
            FileStream fs = File.OpenRead(archiveFilenameIn);

            zf = new ZipFile(fs);

            if (!String.IsNullOrEmpty(password))
            {
                zf.Password = password;     // AES encrypted entries are handled automatically
            }

            foreach (ZipEntry zipEntry in zf)
            {
                if (!zipEntry.IsFile)
                {
                    continue;           // Ignore directories
                }

                String entryFileName = zipEntry.Name;

                byte[] buffer = new byte[4096];     // 4K is optimum

                Stream zipStream = zf.GetInputStream(zipEntry);

                String fullZipToPath = Path.Combine(outFolder, entryFileName);
                // The trailing separator stops a sibling folder that shares the prefix, such as
                // out2 beside out, from passing the check.
                string rootPath = Path.GetFullPath(outFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(fullZipToPath).StartsWith(rootPath))
                {
                    continue;           // Skip entries that would land outside the target folder
                }
                string directoryName = Path.GetDirectoryName(fullZipToPath);
                if (directoryName.Length > 0)
                {
                    Directory.CreateDirectory(directoryName);
                }

                using (FileStream streamWriter = File.Create(fullZipToPath))
                {
                    StreamUtils.Copy(zipStream, streamWriter, buffer);
                }
            }
        }
        finally
        {
            if (zf != null)
            {
                zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                zf.Close(); // Ensure we release resources
            }
        }
    }
}
