/*
 * Simple data holder for one COM port's id, name and description.
 */
namespace Connection
{
    public class ComPortItem
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
