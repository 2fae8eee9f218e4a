/*
 * Two collections look up elements by their Name. NamedList extends List and NamedBindingList
 * extends BindingList, and both use the same linear search. The string indexer returns or replaces
 * the first element whose Name matches. Names copies every element's name in list order.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Globals
{
    // List including elements that have a name property, and easy access to elements based on names
    public class NamedList<T> : List<T> where T : INamed
    {
        /// <summary>
        /// Scans from index 0, so when names repeat, only the first match is read or replaced.
        /// </summary>
        public T this[string s]
        {
            get
            {
                for (int i = 0; i < this.Count; i++)
                {
                    T t = this[i];
                    if (t.Name == s) return this[i];
                }
                // No match gives default(T), which is null for reference types, so callers must
                // check the result.
                return default(T);
            }
            // If no element has the name, the setter does nothing. It never adds the value.
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Name == s)
                    {
                        this[i] = value;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new list on each call, so changing it leaves the collection unchanged.
        /// </summary>
        public List<string> Names
        {
            get
            {
                List<string> l = new List<string>();
                for (int i = 0; i < this.Count; i++)
                    l.Add(this[i].Name);
                return l;
            }
        }
    }


    // BindingList including elements that have a name property, and easy access to elements based on names
    public class NamedBindingList<T> : BindingList<T> where T : INamed
    {
        public T this[string s]
        {
            get
            {
                for (int i = 0; i < this.Count; i++)
                {
                    T t = this[i];
                    if (t.Name == s) return this[i];
                }
                // Same as NamedList: default(T) when the name is absent.
                return default(T);
            }
            // Assigning through the BindingList index replaces the element in place, and the
            // setter returns after the first match.
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Name == s)
                    {
                        this[i] = value;
                        return;
                    }
                }
            }
        }

        public List<string> Names
        {
            get
            {
                List<string> l = new List<string>();
                for (int i = 0; i < this.Count; i++)
                    l.Add(this[i].Name);
                return l;
            }
        }
    }
}
