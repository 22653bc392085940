/*
 * Fixed-size cache in which each key has exactly one slot, its hash modulo the capacity, so a new
 * key that lands in a taken slot replaces the earlier entry.
 */
using System.Linq;

namespace Alvovio.Diag.Framework {
	public partial class CacheTable<T1, T2> {
		int m_size;
		T1[] m_keys;
		T2[] m_items;
	
		public CacheTable(int capacity) {
			m_size = capacity;
			m_keys = new T1[capacity];
			m_items = new T2[capacity];
		}

		public void Add(T1 key, T2 item) {
			int index = _Hash(key);

			m_keys[index] = key;
			m_items[index] = item;
		}

		public T2 this[T1 key] {
			get {
				return Lookup(key);
			}
			set {
				Add(key, value);
			}
		}

		int _Hash(T1 key)
		{
			int hash = key.GetHashCode();

			if (hash < 0)
			{
				hash = -hash;
			}

			// A negative hash is flipped before the modulo, so with capacity 8 a hash of -13
			// becomes 13 and lands in slot 5.
			return hash % m_size;
		}
	}
}
