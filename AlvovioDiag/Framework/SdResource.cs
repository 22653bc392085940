using System.IO;
using System.Reflection;
using System.Xml;

namespace Alvovio.Diag.Framework
{
    public class SdResource
    {
        /// <summary>
        /// Read the actual resource stream out of an assembly
        /// </summary>
        /// <param name="assembly">The assembly to read from</param>
        /// <param name="resourcePath">The path to the resource</param>
        /// <param name="fileName">The file name of the resource</param>
        /// <returns>A stream of the file or null if the is no such resource</returns>
        public static Stream GetStream(Assembly assembly, string resourcePath, string fileName)
        {
            return GetStream(assembly, GetResourcePath(resourcePath, fileName));
        }

        /// <summary>
        /// Read the actual resource stream out of an assembly
        /// </summary>
        /// <param name="assembly">The assembly to read from</param>
        /// <param name="resource">The comibination path and file name of the resource</param>
        /// <returns>A stream of the file or null if the is no such resource</returns>
        public static Stream GetStream(Assembly assembly, string resource)
        {
            Stream stream = null;
            try
            {
                // Any exception gives null, the same as a missing resource, so callers must check
                // for null.
                stream = assembly.GetManifestResourceStream(resource);
            }
            catch (System.Exception)
            {
                ;
            }
            return stream;
        }

        /// <summary>
        /// Read the actual resource string out of an assembly
        /// </summary>
        /// <param name="assembly">The assembly to read from</param>
        /// <param name="resourcePath">The path to the resource</param>
        /// <param name="fileName">The file name of the resource</param>
        /// <returns>The contents of the file or the empty string</returns>
        public static string GetString(Assembly assembly, string resourcePath, string fileName)
        {
            return GetString(assembly, GetResourcePath(resourcePath, fileName));
        }

        /// <summary>
        /// Read the actual resource string out of an assembly
        /// </summary>
        /// <param name="assembly">The assembly to read from</param>
        /// <param name="resource">The combination of path and file name</param>
        /// <returns>The contents of the file or the empty string</returns>
        public static string GetString(Assembly assembly, string resource)
        {
            // A null stream makes the StreamReader constructor throw, which is caught, so a
            // missing resource returns an empty string.
            using (Stream stream = GetStream(assembly, resource))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
                catch (System.Exception)
                {
                    ;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Read the actual resource string out of an assembly
        /// </summary>
        /// <param name="assembly">The assembly to read from</param>
        /// <param name="resourcePath">The path to the resource</param>
        /// <param name="fileName">The file name of the resource</param>
        /// <returns>The contents of the file or null</returns>
        public static XmlDocument GetXmlDocument(Assembly assembly, string resourcePath, string fileName)
        {
            XmlDocument document = null;
            Stream stream = GetStream(assembly, resourcePath, fileName);
            if (stream != null)
            {
                try
                {
                    document = new XmlDocument();
                    // With no resolver, external DTDs and entities in the resource are not
                    // fetched.
                    document.XmlResolver = null;
                    document.Load(stream);
                }
                catch
                {
                    ;
                }
            }
            return document;
        }

        /// <summary>
        /// Used to combine the resource path and resource file name
        /// </summary>
        /// <param name="resourcePath">Resource path</param>
        /// <param name="fileName">Resource file name</param>
        /// <returns>Combination of parameters</returns>
        public static string GetResourcePath(string resourcePath, string fileName)
        {
            // Manifest resource names are dotted, e.g. "App.Data" and "a.xml" give
            // "App.Data.a.xml".
            return resourcePath + "." + fileName;
        }

        public static string[] GetResourceNames(Assembly assembly)
        {
            return assembly.GetManifestResourceNames();
        }
    }
}
