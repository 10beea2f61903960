/*
 * Orders ModbusItem objects by register address for sorting; the result is only ever -1 or 1,
 * never 0.
 */
using NLog;
using System.Collections.Generic;

namespace ProLink.DA.Modbus
{

    public class ModbusAddressCompare : IComparer<ModbusItem>
    {
        public int Compare(ModbusItem x, ModbusItem y)
        {
            int result;
            // Integer division: Address 100 and Length 5 give 102, so a y starting at 102 still
            // sorts after x.
            int xAddress = x.Tag.Address + x.Tag.Length / 2;
            if (xAddress == y.Tag.Address)
            {
                result = -1;
            }
            else if (xAddress < y.Tag.Address)
            {
                result = -1;
            }
            else
            {
                result = 1;
            }
            return result;
        }
    }
}
