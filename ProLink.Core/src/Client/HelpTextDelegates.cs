/*
 * Handler types that receive a new help label or help text string.
 */
namespace ProLink.Core.Client
{
    public delegate void HelpLabelChangedDelegate(string text);

    public delegate void HelpTextChangedDelegate(string text);
}
