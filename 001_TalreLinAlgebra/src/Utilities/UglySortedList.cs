/*
 * Keeps keys in ascending string order by inserting each new key before the first stored key that
 * sorts after it, with the matching value stored at the same index. Lookups are linear scans using
 * object equality, while ordering and the duplicate check compare ToString() text.
 */
using System;
using System.Collections;

namespace TalreLin.Algebra.Utilities
{
    /// Should be a sorted list, but is not.

    [Serializable]
    public class AlphabeticalComparer : IComparer
    {
        //... use the "operator<" to order two objects alphabetically assuming they are strings.
        public int Compare(Object O1, Object O2)
        {
            string v2 = O1.ToString();
            string v1 = O2.ToString();
            // The sign is inverted, so a positive result means O1 sorts before O2 as a string.
            return -string.Compare(v2, v1);
        }
    }


    /// An implementation of a sorted list.
    /// See : http://msdn.microsoft.com/library/fr/default.asp?url=/library/fr/cpref/html/frlrfsystemcollectionssortedlistclasstopic.asp

    [Serializable]
    public class UglySortedList
    {
        public IList Values
        {
            get
            {
                return _Values;
            }
        }

        public int Count
        {
            get
            {
                return _Values.Count;
            }
        }

        internal int IndexOfValue(object value)
        {
            for (int i = 0; i < _Values.Count; ++i)
            {
                object val = _Values[i];
                if (Equals(value, val))
                {
                    return i;
                }
            }
            return -1;
        }

        internal int IndexOfKey(object key)
        {
            for (int i = 0; i < _Keys.Count; ++i)
            {
                object val = _Keys[i];
                if (Equals(key, val))
                {
                    return i;
                }
            }
            return -1;
        }

        public object this[object key]
        {
            get
            {
                // A missing key gives index -1, which ArrayList rejects with
                // ArgumentOutOfRangeException.
                int i = IndexOfKey(key);
                return _Values[i];
            }
        }

        public bool ContainsKey(object key)
        {
            return !(IndexOfKey(key) == -1);
        }

        public void Add(object key, object value)
        {
            //do a little linear search
            int i;
            for (i = 0; i < _Keys.Count; ++i)
            {
                // Example: with "apple" and "cherry" stored, adding "banana" compares negative
                // against "apple" and positive against "cherry", so it is inserted at index 1.
                int c = UglySortedList.Default.Compare(key, _Keys[i]);
                if (c == 0)
                {
                    // Keys whose strings compare equal are rejected before anything is inserted,
                    // so _Keys and _Values stay the same length.
                    throw new InvalidOperationException("Unsupported duplicate keys");
                }

                if (c > 0)
                {
                    break;
                }
            }
            //insert here

            _Keys.Insert(i, key);
            _Values.Insert(i, value);
        }
        public static bool Equals(object o1, object o2)
        {
            if (o1 == null)
                return o2 == null;

            return o1.Equals(o2);
        }
        private readonly ArrayList _Keys = new ArrayList();
        private readonly ArrayList _Values = new ArrayList();

        private static IComparer Default = new AlphabeticalComparer();

    } //....       END    class    SortedList
}
