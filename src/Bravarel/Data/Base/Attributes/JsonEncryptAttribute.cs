using System;

namespace Bravarel.Data.Base.Attributes
{
    /// <summary>
    /// Marks an identifier whose value travels to clients in an opaque, encrypted form; the client
    /// models carry such values as strings and never look inside them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonEncryptAttribute : Attribute
    {
    }
}
