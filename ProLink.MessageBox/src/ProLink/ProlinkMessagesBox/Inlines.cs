using NLog;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;

namespace ProLink.ProlinkMessagesBox
{
    //Class to parse Log message inside InLine.
    public static class Inlines
    {
        /// <summary>
        /// Attached property whose string is parsed into TextBlock inlines on every change.
        /// AffectsMeasure makes the block re-measure for the new content.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text", typeof(string), typeof(Inlines),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, new PropertyChangedCallback(OnTextPropertyChanged)));
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public static void SetText(DependencyObject @do, string value)
        {
            @do.SetValue(TextProperty, value);
        }

        public static string GetText(DependencyObject @do)
        {
            return (string)@do.GetValue(TextProperty);
        }

        private static void OnTextPropertyChanged(DependencyObject @do, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // These characters cannot appear unescaped in the XML that is parsed below.
                string[] StrArray = new string[] { "&", "'", "\"", "<", ">" };

                TextBlock txtBlock = @do as TextBlock;

                if (txtBlock == null)
                {
                    // This exception is caught below and only logged, so setting the property on
                    // anything but a TextBlock has no visible effect.
                    throw new InvalidOperationException("This property may only be set on TextBox");
                }

                string value = GetText(@do);

                // Text containing "<Bold>" is parsed as markup as it stands. For example, "Save
                // <Bold>now</Bold>" shows "now" in bold, while "a < b" becomes "a &lt; b" and
                // shows literally. A stray "&" next to a Bold tag makes the parse fail, and the
                // block is left empty because it was already cleared.
                if (value != null && StrArray.Any(value.Contains) && !value.Contains("<Bold>"))
                {
                    value = EscapeXMLValue(value);
                }                

                // The Span gives the parser one root in the WPF presentation namespace, so Bold
                // resolves. xml:space="preserve" keeps repeated spaces and line breaks, and null
                // text becomes an empty span.
                string v = ("<Span xml:space=\"preserve\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" + (value ?? string.Empty)) + @"</Span>";

                txtBlock.Inlines.Clear();
                using (var parser = XmlReader.Create(new StringReader(v)))
                {
                    Span span = (Span)XamlReader.Load(parser);
                    txtBlock.Inlines.Add(span);
                }
            }
            catch (Exception ex)
            {
                log.Error("ProlinkInline.cs :: OnTextPropertyChanged() - " + ex.Message);
            }
        }

        public static string EscapeXMLValue(string xmlString)
        {
            if (xmlString == null)
            {
                throw new ArgumentNullException("xmlString");
            }
            // "&" is replaced first so the ampersands added by the later entities are not escaped
            // a second time.
            return xmlString.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;");
        }
    }
}
