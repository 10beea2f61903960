/*
 * Holds one ItemValueCollection, created empty, reachable both through a public field and a
 * property.
 */
namespace ProLink.Core
{
    public class MeterVerificationBaseline
    {
       public ItemValueCollection _BaselineCollection = new ItemValueCollection();

       public ItemValueCollection BaselineCollection
       {
           get { return _BaselineCollection; }
           set { _BaselineCollection = value; }
       }
    }
}
