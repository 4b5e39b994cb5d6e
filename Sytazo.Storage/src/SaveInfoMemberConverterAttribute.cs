/*
 * Property attribute recording a converter type; the setter is private, so only the constructor
 * sets it.
 */
using System;

namespace Sytazo.Storage
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SaveInfoMemberConverterAttribute : Attribute
    {
        public SaveInfoMemberConverterAttribute(Type converterType)
        {
            ConverterType = converterType;
        }

        public Type ConverterType { get; private set; }
    }
}
