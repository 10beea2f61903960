/*
 * A ControlDefinition subtype that declares no members of its own.
 */
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    public class DataGridRowDefinition : ControlDefinition
    {

    }
}
