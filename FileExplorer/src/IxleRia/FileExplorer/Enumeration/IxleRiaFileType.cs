/*
 * Names file types as enum values, with All placed last, apart from the specific formats.
 */
namespace IxleRia.FileExplorer.Enumeration
{
    public enum IxleRiaFileType
    {
        Pdf,
        Png,
        Jpeg,
        Jpg,
        Csv,
        Xls,
        Xlxs,
        Pcfg,
        Xml,
        Txt,
        Dump,
        Cfg,
        Matrix,
        Spare,
        Xfer,
        All
    }
}
