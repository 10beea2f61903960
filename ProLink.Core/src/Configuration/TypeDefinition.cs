/*
 * ObjectType loads the Type name through TypeLoader on every read; no result is kept here.
 */
using System;
using ProLink.Core.Util;

namespace ProLink.Core.Configuration
{
    [Serializable]
    public class TypeDefinition : ElementDefinition
    {
        public Type ObjectType
        {
            get
            {
                return TypeLoader.LoadType(Type);
            }
        }
    }
}
