// Stand-in for Stackable Decorator (StackableDecorator): inspector attributes, kept as plain data.
using System;

namespace StackableDecorator
{
    /// <summary>
    /// Inspector attributes kept as plain data: ShowIf and EnableIf only store their condition
    /// string and inverted flag.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class StackableFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class ShowIfAttribute : Attribute
    {
        public string condition;
        public bool inverted;
        public ShowIfAttribute(string condition) { this.condition = condition; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class EnableIfAttribute : Attribute
    {
        public string condition;
        public bool inverted;
        public EnableIfAttribute(string condition) { this.condition = condition; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ToggleLeftAttribute : Attribute { }
}
