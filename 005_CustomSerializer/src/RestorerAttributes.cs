using System;

namespace CustomSerializer
{
    // Markers on settings classes that say how a settings file's text maps back to values. The
    // serializers here do not read them.

    /// <summary>
    /// The label under which an enum's values are offered.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class EnumTextRestorerAttribute : Attribute
    {
        public Type EnumType { get; private set; }
        public string Label { get; private set; }

        public EnumTextRestorerAttribute(Type enumType, string label)
        {
            EnumType = enumType;
            Label = label;
        }
    }

    /// <summary>
    /// The element type of an array or list field, by the field's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ArrayOrListRestorerAttribute : Attribute
    {
        public string FieldName { get; private set; }
        public Type ElementType { get; private set; }

        public ArrayOrListRestorerAttribute(string fieldName, Type elementType)
        {
            FieldName = fieldName;
            ElementType = elementType;
        }
    }

    /// <summary>
    /// The element type of the list field it marks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IterableRestorerAttribute : Attribute
    {
        public Type ElementType { get; private set; }

        public IterableRestorerAttribute(Type elementType)
        {
            ElementType = elementType;
        }
    }

    /// <summary>
    /// A text that also stands for the given value of the field it marks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FuzzyTextRestorerAttribute : Attribute
    {
        public string Text { get; private set; }
        public bool Value { get; private set; }

        public FuzzyTextRestorerAttribute(string text, bool value)
        {
            Text = text;
            Value = value;
        }
    }
}
