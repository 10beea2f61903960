/*
 * Channel keycodes, each its own single bit from 0x00010000 upward, so combined keys never
 * overlap.
 */
namespace GALRAVIO.Device
{
    #region ChannelKey

    /// <summary>
    /// Keycodes for Channels.
    /// </summary>
    public enum ChannelKey
    {
        ChannelA = 0x00010000,
        ChannelB = 0x00020000,
        ChannelC = 0x00040000,
        ChannelD = 0x00080000,
        ChannelE = 0x00100000
    }

    #endregion
}
