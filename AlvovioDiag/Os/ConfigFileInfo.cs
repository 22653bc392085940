/*
 * Reads "name=value" settings either from a file on disk given by path, or from the text of a
 * stored file that TextFileCollector fetches by db and id. The two LookupProperty methods return
 * one value, and LookupPropertyAll and LookupAll return every non-comment pair as a dictionary.
 * The methods share no state and can be called in any order. Each catches every exception, so a
 * failure yields null or whatever entries were gathered, never a throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag.Os
{
    /// <summary>
    /// Provides the helpers to operate the config file like ".ini" and ".cfg".
    /// The config file item format: "Property=value"
    /// </summary>
    public class ConfigFileInfo
    {
        /// <summary>
        /// Returns the text after the first '=' on the first line whose name, the text before its
        /// first '=', is PropertyName, or null. "Port" does not match a line "PortRange=5". Null or
        /// empty arguments and any read failure give null.
        /// </summary>
        public static string LookupProperty(string FileName, string PropertyName)
        {
            if (string.IsNullOrEmpty(FileName) || string.IsNullOrEmpty(PropertyName))
            {
                return null;
            }
            try
            {
                using (StreamReader FileReader = new StreamReader(FileName))
                {
                    while (FileReader.Peek() >= 0)
                    {
                        string aliasline = FileReader.ReadLine();
                        // The first line with the name decides the result; later lines are never
                        // read, even when this one has no '='.
                        if (aliasline != null && aliasline.Split('=')[0].TrimEnd() == PropertyName)
                        {
                            // For the line "Port = 5", the name "Port " trims to "Port" and
                            // matches; IndexOf gives 5, so " 5" is returned with its leading space
                            // kept.
                            int equalPosition = aliasline.IndexOf('=');
                            // A matching line without '=' gives IndexOf -1, and any length is at
                            // least 0, so this test passes and null is returned.
                            if (equalPosition <= 0 && aliasline.Length >= equalPosition + 1)
                            {
                                return null;
                            }
                            else
                                return aliasline.Substring(equalPosition + 1);
                        }
                    }
                }
            }
            catch(Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Same single-value lookup over a stored file's text fetched by db and FileId. Here the
        /// name must equal the text before the first '=' exactly, with no trimming, and blank lines
        /// are dropped before the scan.
        /// </summary>
        public static string LookupProperty(Framework.Db db, long FileId, string PropertyName)
        {
            if (string.IsNullOrEmpty(PropertyName))
            {
                return null;
            }
            try
            {
                string fileText = TextFileCollector.GetFile(db, FileId, FsFiles.FormatType.TEXTFILE);
                string[] content = fileText.Split(new string[] {"\r\n","\n"}, StringSplitOptions.RemoveEmptyEntries);
                foreach (string aliasline in content)
                {
                    // StartsWith and Contains only filter lines cheaply; the exact name check
                    // follows.
                    if (!string.IsNullOrEmpty(aliasline) && aliasline.StartsWith(PropertyName) && aliasline.Contains("="))
                    {
                        string[] lineData = aliasline.Split('=');
                        if (lineData[0].Equals(PropertyName))
                        {
                            // Only the text between the first and second '=' is kept, and escapes
                            // are undone: "C\:\\Temp" becomes "C:\Temp".
                            return lineData[1].Replace("\\:", ":").Replace("\\\\", "\\");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static Dictionary<string, string> LookupPropertyAll(string FileName, string CommectStartSequence)
        {
            Dictionary<string, string> propertyAll = new Dictionary<string,string>();
            // A null prefix means ';'. An empty prefix makes StartsWith true for every line, so
            // every line is skipped and the result is empty.
            if (CommectStartSequence == null)
            {
                CommectStartSequence = ";";
            }
            // A missing or unnamed file gives an empty dictionary, not null.
            if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName))
            {
                return propertyAll;
            }
            try
            {
                using (StreamReader FileReader = new StreamReader(FileName))
                {
                    while (FileReader.Peek() >= 0)
                    {
                        string aliasline = FileReader.ReadLine();
                        if (aliasline != null && !aliasline.StartsWith(CommectStartSequence) && aliasline.Contains("="))
                        {
                            // Keys and values are not trimmed, so "a = b" stores the key "a " with
                            // the value " b".
                            string[] lineData = aliasline.Split('=');
                            // A repeated key keeps the last value read. Text after a second '='
                            // is dropped.
                            propertyAll[lineData[0]] = lineData[1];
                        }
                    }
                }
            }
            catch(Exception)
            {
            }
            
            // After a read failure, the pairs read before it are still returned.
            return propertyAll;
        }

        public static Dictionary<string, string> LookupAll(Framework.Db db, long FileId, string CommectStartSequence)
        {
            Dictionary<string, string> propertyAll = new Dictionary<string, string>();
            if (CommectStartSequence == null)
            {
                CommectStartSequence = ";";
            }
            // Unlike LookupPropertyAll, bad arguments here give null rather than an empty
            // dictionary.
            if (FileId == 0 || db == null)
            {
                return null;
            }
            try
            {
                string fileText = TextFileCollector.GetFile(db, FileId, FsFiles.FormatType.TEXTFILE);
                string[] content = fileText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string aliasline in content)
                {
                    if (!string.IsNullOrEmpty(aliasline) && !aliasline.StartsWith(CommectStartSequence) && aliasline.Contains("="))
                    {
                        // Text after a second '=' is dropped here too, and keys and values keep
                        // their spaces.
                        string[] lineData = aliasline.Split('=');
                        // A repeated key keeps the last value read.
                        propertyAll[lineData[0]] = lineData[1];
                    }
                }
            }
            catch (Exception)
            {
            }
            return propertyAll;
        }
    }
}
