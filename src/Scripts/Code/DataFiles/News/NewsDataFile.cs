/*
 * Holds news template definitions, with lookup by id and comparers for sorting by id or show time.
 * GetNewsDefById builds a dictionary from the array on first use and keeps it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace CALNEVEL {
    [Serializable]
    public class NewsDataFile : BaseDataFile {

        // news data

        public NewsDef[] newsTemplates;

        public override void ProcessDataForDefEditor()
        {
            Array.Sort(newsTemplates, NewsDataFile.SortNewsById);
        }

        /// <summary>
        /// Built once, so later changes to newsTemplates are not seen. A duplicate id makes
        /// Dictionary.Add throw.
        /// </summary>
        Dictionary<int, NewsDef> _newsDefLookup = null;

        public static int SortNewsById(NewsDef a, NewsDef b) {
            // Ids 3 and 7 give -4, so 3 sorts first.
            return a.id - b.id;
        }

        public static int SortNewsByDate(NewsDef a, NewsDef b) {
            return a.showTime.ToDateTime.Ticks.CompareTo(b.showTime.ToDateTime.Ticks);
        }

        public NewsDef GetNewsDefById(int defId) {
            if (_newsDefLookup == null) {
                _newsDefLookup = new Dictionary<int, NewsDef>();
                for (int i = 0; i < newsTemplates.Length; i++) {
                    _newsDefLookup.Add(newsTemplates[i].id, newsTemplates[i]);
                }
            }

            NewsDef newsDef = null;
            // An unknown id logs an error and returns null.
            if (!_newsDefLookup.TryGetValue(defId, out newsDef)) {
                Debug.LogError(string.Format("Tried to retrieve News Def Id:{0} which did not exist", defId.ToString()));
            }

            return newsDef;
        }
    }

}
