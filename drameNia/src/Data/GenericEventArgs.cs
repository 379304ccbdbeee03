/*
 * Event argument that carries one value of any type in Tag.
 */
using System;

namespace drameNia.Data
{
    public class GenericEventArgs<T> : EventArgs 
    {
        public T Tag { get; set; }

        public GenericEventArgs() { }

        public GenericEventArgs(T tag)
        {
            Tag = tag;
        }
    }
}
