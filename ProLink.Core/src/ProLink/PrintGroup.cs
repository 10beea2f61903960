/*
 * Names a labelled group of print items.
 */
namespace ProLink
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    [DebuggerDisplay("Name = {Name} || Label = {Label}")]
    public class PrintGroup
    {
        public PrintGroup()
        {
            Items = new List<PrintItem>();
            // Default Name is "a" plus the 32 hex digits of a new GUID, so it starts with a letter
            // and has no hyphens.
            Name = "a" + Guid.NewGuid().ToString().Replace("-", "");
        }

        public string Name { get; set; }

        public string Label { get; set; }

        public List<PrintItem> Items { get; set; }
    }
}
