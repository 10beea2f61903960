/*
 * Pairs a numeric feature code with a display name; ToString returns the name, so the item shows
 * as text in lists. An item made with the parameterless constructor has no name until Name is set,
 * so it shows as null.
 */
namespace ProLink.Core
{
    using System.CodeDom.Compiler;
    using ProLink.Core.Configuration;

    /// <summary>
    /// FeatureKey Item which holds the code and the corresponding option
    /// </summary>
    public class FeatureKeyItem 
    {
        private int code;
        private string name;
        public int Code
        {
            get { return code; }
            set { code = value; }           
        }

        public string Name
        {
            get { return name; }
            set { name = value; }          
        }

        public FeatureKeyItem()
        {
       
        }

        public FeatureKeyItem(int code, string name) 
        {
            this.code = code;
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
