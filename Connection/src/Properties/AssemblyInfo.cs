using System.Runtime.CompilerServices;

// The tests call the protocol view's connect (PhysicalConnectDevice), as the view's Connect button does.
[assembly: InternalsVisibleTo("ProLink.Tests")]
