/*
 * Produces GUID strings in dashed "D" form in either case, and derives 64-bit ids from paths using
 * the first eight bytes of a SHA-1 hash of the path's default-encoding bytes, with zero replaced
 * by one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace Alvovio.Diag.Framework
{
	public class SdGuid
	{
		public static string Guid()
		{
			return Guid(true);
		}

		public static string Guid(bool isLower)
		{
			string newGuid = System.Guid.NewGuid().ToString("D").ToLower();
			if (!isLower)
			{
				newGuid = newGuid.ToUpper();
			}
			return newGuid;
		}

		public static long Id(string path)
		{
			SHA1 sha1 = new SHA1CryptoServiceProvider();

			byte[] bytes = Encoding.Default.GetBytes(path);
			byte[] hash = sha1.ComputeHash(bytes);
			long ret = BitConverter.ToInt64(hash, 0);

			// FileId 0 means that system doesn't supports
			// support. That's bad. Let's use another value

			if (ret == 0)
				return 1;
			else
				return ret;
		}

		public static long Id(Dictionary<long, string> trackingDictionary, string path)
		{
			if (string.IsNullOrEmpty(path))
				throw new ArgumentNullException();

			long id = SdGuid.Id(path);

			string exitingPath = null;
			// When the id is taken by a different path, the id goes up by one until a free or
			// matching entry is found; a path already in the dictionary gets its stored id back.
			while (trackingDictionary.TryGetValue(id, out exitingPath))
			{
				if (exitingPath.Equals(path))
					return id;

				//
				// There is a hash collision
				//
				id++;
			}

			trackingDictionary.Add(id, path);
			return id;
		}
	}
}
