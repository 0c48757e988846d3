using System.Collections.Generic;

namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// A thread-safe version of the <see cref="Dictionary{TKey,TValue}"/> object.
    /// </summary>
    /// <typeparam name="TKey">the type of the keys</typeparam>
    /// <typeparam name="TValue">the type of the values</typeparam>
    public class TS_Dictionary<TKey, TValue>
    {
        /// <summary />
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(TKey key, TValue value)
        {
            // Adding an existing key leaves the first value in place and does nothing. It does not
            // throw and does not overwrite.
            lock (m_DictionaryLock)
            {
                if (!m_Dictionary.ContainsKey(key))
                {
                    m_Dictionary.Add(key, value);
                }
            }
        }

        /// <summary />
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            // Reads take the same lock as writes, because Dictionary does not support concurrent
            // reads during a write.
            lock (m_DictionaryLock)
            {
                return m_Dictionary.TryGetValue(key, out value);
            }
        }
        #region Member declarations
        /// <summary />
        private Dictionary<TKey, TValue> m_Dictionary = new Dictionary<TKey, TValue>();
        /// <summary />
        private object m_DictionaryLock = new object();
        #endregion
    }
}
