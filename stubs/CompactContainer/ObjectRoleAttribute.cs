// Stand-in for the CompactContainer library's ObjectRole attribute: names the role a class plays
// in the container.
using System;

namespace CompactContainer.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ObjectRoleAttribute : Attribute
    {
        public ObjectRoleAttribute(string role)
        {
            Role = role;
        }

        public string Role { get; }
    }
}
