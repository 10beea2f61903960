/*
 * A serializable ControlDefinition subclass with an empty body; only its type differs.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class HistoricalFilesControlDefinition : ControlDefinition
    {
    }
}
