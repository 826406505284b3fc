/*
 * Wraps a Dictionary so that reading a missing key creates, stores and returns a fresh TValue
 * instead of throwing. The wrapped dictionary is exposed through Data, so reads through the
 * indexer can grow the collection that callers see there.
 */
using System;
using System.Collections.Generic;

namespace Galnevia.Common
{
    /// <summary>
    /// 運用於 ResultData，使存取方式能夠廣義。
    /// <para>若沒設定相關資料，當進行存取時會自動建立一個新的項目。</para>
    /// </summary>
    /// <typeparam name="TKey">主鍵型別。</typeparam>
    /// <typeparam name="TValue">值型別。</typeparam>
    public class DictionaryAdaptor<TKey, TValue>
        where TValue: class
    {
        #region ######## fields ########
        private Dictionary<TKey, TValue> data;
        #endregion

        #region ######## constructors ########
        /// <summary>
        /// 建構為空 DictionayAdaptor。
        /// </summary>
        public DictionaryAdaptor()
        {
            this.data = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// 建構一個空的 DictionaryAdaptor，並使用指定的 Dictionary 儲存資料。
        /// </summary>
        /// <param name="data">POJO 資料儲存集合。</param>
        public DictionaryAdaptor(Dictionary<TKey, TValue> data)
        {
            // The given dictionary is kept by reference rather than copied, so both this adaptor
            // and the caller share every change.
            this.data = data;
        }
        #endregion

        #region ######## properties ########
        /// <summary>
        /// 取得 POJO 資料儲存集合。
        /// </summary>
        public Dictionary<TKey, TValue> Data
        {
            get { return data; }
        }
        #endregion

        #region ######## indexers ########
        /// <summary>
        /// 寫入或讀出空使用一個主鍵。若讀出沒有設定相關資訊的資料，會自動建立一個新的項目。
        /// </summary>
        /// <param name="key">存取的 key。</param>
        /// <returns></returns>
        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (!data.TryGetValue(key, out value))
                {
                    // Activator.CreateInstance needs a public parameterless constructor, which the
                    // class constraint alone does not guarantee, so a TValue without one fails
                    // here at run time. For example, reading key "a" on an empty adaptor adds one
                    // entry, and Data.Count becomes 1.
                    value = Activator.CreateInstance<TValue>();
                    data.Add(key, value);
                }

                return value;
            }
            // This adds or overwrites an entry. If null is stored, later reads return null,
            // because TryGetValue finds the key and no new instance is created.
            set { data[key] = value; }
        }
        #endregion
    }
}
