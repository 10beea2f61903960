/*
 * Callback type that takes one HotSpotElement and returns nothing.
 */
namespace Connection
{
    using ProLink.Controls;

    public delegate void HotSpotClickDelegate(HotSpotElement element);
}
