/*
 * Declares the DTR and RTS control flow modes, with RTS alone adding a toggle mode.
 */
namespace ProLink.DA.Modbus
{
    public enum DTRControlFlows
    {
        disable = 0,
        enable = 1,
        handshake = 2
    }

    public enum RTSControlFlows
    {
        disable = 0,
        enable = 1,
        handshake = 2,
        toggle = 3
    }
}
