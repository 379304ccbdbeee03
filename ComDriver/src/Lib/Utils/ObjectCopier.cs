using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace ComDriver.Lib.Utils
{
    /// <summary>
    /// Copy helpers used by the settings Clone methods.
    /// </summary>
    public static class ObjectCopier
    {
        /// <summary>
        /// Method performing deep copy of the object.
        /// </summary>
        /// <typeparam name="T">Template object type.</typeparam>
        /// <param name="source">Template object.</param>
        /// <returns>Newly created object which should be identical with template object.</returns>
        public static T DeepCopy<T>(T source)
        {
            // First check if object could be at all serialized.
            if (!typeof(T).IsSerializable) throw new ArgumentException("Type has to be serializable.");
            // This check comes after the serializable check, so a null source of a
            // non-serializable type still throws.
            if (ReferenceEquals(source, null)) return default(T);
            // The copy is a serialize-then-deserialize round trip, so only members the
            // DataContractSerializer writes survive it.
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            Stream stream = new MemoryStream();
            using (stream)
            {
                serializer.WriteObject(stream, source);
                // Rewind the stream after writing, otherwise ReadObject would start reading at the
                // end of the stream.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(stream);
            }
        }
        /// <summary>
        /// This method perform properties copying from one object to another.
        /// </summary>
        /// <typeparam name="T">Object type.</typeparam>
        /// <param name="source">Source object reference.</param>
        /// <param name="dest">Destination object reference.</param>
        public static void CopyProperties<T>(this T source, T dest, bool cloneObjects)
        {
            var typeT = typeof(T);
            // Properties come from the static type T, not from the runtime type. Only public
            // properties with both a getter and a setter are copied.
            IEnumerable<PropertyInfo> properties = typeT.GetProperties().Where(prop => prop.CanRead && prop.CanWrite);
            foreach (PropertyInfo sourcePropertyInfo in properties)
            {
                object sourceValue = sourcePropertyInfo.GetValue(source, null);
                // With cloneObjects set, ICloneable values are replaced by their Clone result.
                // Every other reference value ends up shared between source and dest.
                if (cloneObjects && sourceValue is ICloneable)
                {
                    sourceValue = ((ICloneable)sourceValue).Clone();
                }
                sourcePropertyInfo.SetValue(dest, sourceValue, null);
            }
        }
        /// <summary>
        /// This method perform public fields copying from one object to another.
        /// </summary>
        /// <typeparam name="T">Object type.</typeparam>
        /// <param name="source">Source object reference.</param>
        /// <param name="dest">Destination object reference.</param>
        public static void CopyFields<T>(this T source, T dest, bool cloneObjects)
        {
            // Only public instance fields are copied. Private backing fields are left as they are
            // in dest.
            FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (FieldInfo sourceFieldInfo in fields)
            {
                object sourceValue = sourceFieldInfo.GetValue(source);
                if (cloneObjects && sourceValue is ICloneable)
                {
                    sourceValue = ((ICloneable)sourceValue).Clone();
                }
                sourceFieldInfo.SetValue(dest, sourceValue);
            }
        }

    }
}
