/*
 * Same signature as Connection.HotSpotClickDelegate: takes one HotSpotElement, returns nothing.
 */
namespace Connection.UserControls
{
    using ProLink.Controls;

    public delegate void HotStopClickDelegate(HotSpotElement element);
}
