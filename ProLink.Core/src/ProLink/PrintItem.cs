/*
 * A single labelled value with a unit, for printing.
 */
namespace ProLink
{
    using System;
    using System.Diagnostics;

    [DebuggerDisplay("Name = {Name} || Label = {Label} || Value = {Value} || Unit = {Unit}")]
    public class PrintItem
    {
        public PrintItem()
        {
            // Default Name is "a" plus a hyphen-free new GUID, so each new item gets a distinct
            // name.
            Name = "a" + Guid.NewGuid().ToString().Replace("-", "");
        }

        public string Name { get; set; }

        public string Label { get; set; }

        public string Value { get; set; }

        public string Unit { get; set; }
    }
}
