/*
 * Marks a converter class with the names under which SaveInfoConverterManager registers it.
 */
using System;

namespace Sytazo.Storage
{
    public class SaveInfoConverterAttribute : Attribute
    {
        public string[] Names { get; private set; }

        public SaveInfoConverterAttribute(params string[] names)
        {
            Names = names;
        }
    }
}
