// Stand-in for StringTemplate 3's template class (Antlr.StringTemplate.StringTemplate), written for this program: the members it calls.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Antlr.StringTemplate
{
    /// <summary>
    /// A template whose $name$ and $name.Property$ expressions are replaced by the attributes set on it; an attribute
    /// holding a list gives its elements' texts one after another. Unknown names give nothing, as in StringTemplate.
    /// </summary>
    public class StringTemplate
    {
        private readonly string _template;
        private readonly Dictionary<string, object> _attributes = new Dictionary<string, object>();

        public StringTemplate(string template)
        {
            _template = template ?? string.Empty;
        }

        public void SetAttribute(string name, object value)
        {
            _attributes[name] = value;
        }

        public override string ToString()
        {
            return Regex.Replace(_template, @"\$([A-Za-z_][A-Za-z0-9_]*)((?:\.[A-Za-z_][A-Za-z0-9_]*)*)\$", m =>
            {
                object value;
                if (!_attributes.TryGetValue(m.Groups[1].Value, out value))
                    return string.Empty;
                foreach (string member in m.Groups[2].Value.Split(new[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries))
                    value = Member(value, member);
                return Text(value);
            });
        }

        private static object Member(object value, string name)
        {
            if (value == null)
                return null;
            PropertyInfo property = value.GetType().GetProperty(name);
            if (property != null)
                return property.GetValue(value, null);
            FieldInfo field = value.GetType().GetField(name);
            return field != null ? field.GetValue(value) : null;
        }

        private static string Text(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is string || !(value is IEnumerable))
                return value.ToString();
            StringBuilder text = new StringBuilder();
            foreach (object element in (IEnumerable)value)
                text.Append(Text(element));
            return text.ToString();
        }
    }
}
