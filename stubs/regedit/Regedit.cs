// Stands in for Windows' regedit, over Mono's own registry: "/e FILE KEY" writes KEY with its values
// and subkeys to FILE as .reg text, "/s FILE" sets the keys and values of such a file.
// String and DWORD values only.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Regedit
{
    static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                if (args.Length == 3 && args[0] == "/e") Export(args[1], args[2]);
                else if (args.Length == 2 && args[0] == "/s") Import(args[1]);
                else throw new ArgumentException("usage: regedit /e FILE KEY | regedit /s FILE");
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("regedit: " + e.Message);
                return 1;
            }
        }

        /// <summary>The root key, such as HKEY_CURRENT_USER, that the path starts with, and the rest of the path.</summary>
        static RegistryKey Root(string path, out string subPath)
        {
            string name = path.Split('\\')[0];
            subPath = path.Substring(name.Length).TrimStart('\\');
            foreach (FieldInfo field in typeof(Registry).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                RegistryKey root = (RegistryKey)field.GetValue(null);
                if (root.Name == name) return root;
            }
            throw new ArgumentException("unknown root key: " + name);
        }

        static void Export(string file, string path)
        {
            string subPath;
            StringBuilder text = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
            using (RegistryKey key = Root(path, out subPath).OpenSubKey(subPath))
            {
                if (key == null) throw new ArgumentException("key not found: " + path);
                Write(text, key, path);
            }
            File.WriteAllText(file, text.ToString(), Encoding.Unicode);
        }

        static void Write(StringBuilder text, RegistryKey key, string path)
        {
            text.Append("\r\n[" + path + "]\r\n");
            foreach (string name in key.GetValueNames())
            {
                object value = key.GetValue(name);
                string data = value is int ? "dword:" + ((int)value).ToString("x8") : value is string ? Quote((string)value) : null;
                if (data != null) text.Append(name == "" ? "@" : Quote(name)).Append('=').Append(data).Append("\r\n");
            }
            foreach (string name in key.GetSubKeyNames())
            {
                using (RegistryKey subKey = key.OpenSubKey(name)) Write(text, subKey, path + "\\" + name);
            }
        }

        static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        static string Unquote(string text)
        {
            return Regex.Replace(text, @"\\(.)", "$1");
        }

        static void Import(string file)
        {
            RegistryKey key = null;
            foreach (string line in File.ReadAllLines(file))
            {
                Match section = Regex.Match(line, @"^\[(.+)\]$");
                Match value = Regex.Match(line, @"^(@|""((?:[^""\\]|\\.)*)"")=(?:""((?:[^""\\]|\\.)*)""|dword:([0-9a-fA-F]{8}))$");
                if (section.Success)
                {
                    string subPath;
                    if (key != null) key.Close();
                    // A section such as [-HKEY_CURRENT_USER\Software\X], which Windows' regedit
                    // reads as deleting that key, is not supported here: Root takes
                    // "-HKEY_CURRENT_USER" as the root name, finds no such key and throws, so Main
                    // returns 1.
                    key = Root(section.Groups[1].Value, out subPath).CreateSubKey(subPath);
                }
                else if (value.Success && key != null)
                {
                    string name = Unquote(value.Groups[2].Value);
                    if (value.Groups[4].Success) key.SetValue(name, Convert.ToInt32(value.Groups[4].Value, 16), RegistryValueKind.DWord);
                    else key.SetValue(name, Unquote(value.Groups[3].Value));
                }
            }
            if (key != null) key.Close();
        }
    }
}
