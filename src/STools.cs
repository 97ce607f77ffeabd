/*
 * Small helpers: capitalising a string's first character, finding a file by its name without
 * extension, and computing a file's MD5 as lowercase hex.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace XXEngine
{
    public class STools
    {
        public static string ToUpTitle(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }
            else if (content.Length > 1)
            {
                // Example: "hello" gives "Hello"; the remaining characters keep their case.
                return content[0].ToString().ToUpper()+ content.Substring(1);
            }
            else
            {
                return content.ToUpper();
            }
        }

        public static string  FindFileByName(string path, string name, bool recursive = true)
        {
            // Lists every file first, then returns the first whose name without extension equals
            // name exactly (case-sensitive) in enumeration order, or "" when none match.
            string[] files = Directory.GetFiles(path, "*.*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            foreach (string file in files)
            {
                if (Path.GetFileNameWithoutExtension(file) == name)
                {
                    return file;
                }
            }
            return "";
        }

        public static string Md5File(string file)
        {
            try
            {
                // FileMode.Open requires the file to exist.
                FileStream fs = new FileStream(file, FileMode.Open);
                MD5 oMD5 = new MD5CryptoServiceProvider();
                byte[] arrbytHashValue = oMD5.ComputeHash(fs); //计算指定Stream 对象的哈希值
                fs.Close();

                StringBuilder md5 = new StringBuilder();
                for (int i = 0; i < arrbytHashValue.Length; i++)
                {
                    // "x2" writes two lowercase hex digits per byte, so the 16-byte MD5 becomes a
                    // 32-character string.
                    md5.Append(arrbytHashValue[i].ToString("x2"));
                }
                return md5.ToString();
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception carrying only the original message.
                throw new Exception("md5file() fail, error:" + ex.Message);
            }
        }
    }
}
