/*
 * Integer codes for alert categories, numbered from 0 to 2.
 */
namespace ProLink.Controls
{
    public class AlertType
    {
        public const int FailedFixSoon = 0;
        public const int MaintenanceFixSoon = 1;
        public const int Advisory = 2;

    }
}
