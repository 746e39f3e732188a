using System;
using System.Collections;

namespace TalreLin.Algebra.Utilities
{
    /// Implementation of a simple queue.
    /// When Enqueuing, it appends the new object at the end of the queue.
    /// When Dequeuing, it returns the first object in the queue. (the one with the lowest index)

    [Serializable]
    public class SimpleQueue
    {
        /// <summary>
        /// A FIFO of objects held in an ArrayList; Dequeue takes index 0, which shifts every
        /// remaining item.
        /// </summary>
        public SimpleQueue()
        {
            _Values = new ArrayList();
        }

        /// <summary>
        /// Copies the list of references; the items themselves are shared with Other.
        /// </summary>
        public SimpleQueue(SimpleQueue Other)
        {
            _Values = new ArrayList(Other._Values);
        }


        /// Empty the queue.

        public void Clear()
        {
            _Values.Clear();
        }


        /// Removes and Returns the first object in the queue (the one with the lowest index)

        public object Dequeue()
        {
            // Throws ArgumentOutOfRangeException when the queue is empty; check Count first.
            object obj = _Values[0];
            _Values.RemoveAt(0);

            return obj;
        }


        /// Inserts an object at the end of the queue

        public void Enqueue(object A)
        {
            _Values.Add(A);
        }


        /// Verifies if the value is already inside the queue
        public bool Contains(object v)
        {
            return !(IndexOfValue(v) == -1);
        }


        /// Return an ArrayList containing all the elements of the queue.

        public IList Values
        {
            // Returns the live list, so changes made through it change the queue.
            get
            {
                return _Values;
            }
        }

        /// Returns the nomber of objects in the queue.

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


        /// Peek the object at the specified index.

        public object this[int Index]
        {
            get
            {
                return _Values[Index];
            }
        }


        /// Converts the Queue to an array of object, without emptying the queue.

        public object[] ToArray()
        {
            object[] array = new object[_Values.Count];
            for (int i = 0; i < _Values.Count; i++)
                array[i] = _Values[i];

            return array;
        }

        /// <summary>
        /// Null equals only null; otherwise the first object's Equals decides.
        /// </summary>
        public static bool Equals(object o1, object o2)
        {
            if (o1 == null)
                return o2 == null;

            return o1.Equals(o2);
        }

        ArrayList _Values;
    }
}
