/*
 * A StreamWriter that opens the file with the given append flag and encoding and returns the
 * supplied IFormatProvider from FormatProvider, which TextWriter's formatting Write overloads use
 * for numbers and dates.
 */
using System.IO;
using System.Text;
using System;

namespace ProLink.Controls
{
    public class FormattingStreamWriter : StreamWriter
    {
        private readonly IFormatProvider formatProvider;

        public FormattingStreamWriter(string path, bool Append, Encoding encoding, IFormatProvider formatProvider)
            : base(path, Append, encoding)
        {
            this.formatProvider = formatProvider;
        }

        public override IFormatProvider FormatProvider
        {
            get { return formatProvider; }
        }
    }
}
