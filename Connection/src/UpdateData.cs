/*
 * Plain holder pairing an Id with a Name, each kept in its own private field.
 */
namespace Connection
{
    public class UpdateData
    {
        private string id;
        private string name;
        public string Id
        {
            get { return id;}
            set { id = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
