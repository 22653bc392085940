namespace Alvovio.Diag.Framework {
	public partial class CacheTable<T1, T2> {
		/// <summary>
		/// The item stored for the key, or the default value when the key's slot is empty or holds another key.
		/// </summary>
		public T2 Lookup(T1 key) {
			int index = _Hash(key);

			if (m_keys[index] != null && m_keys[index].Equals(key))
			{
				return m_items[index];
			}
			return default(T2);
		}
	}
}
