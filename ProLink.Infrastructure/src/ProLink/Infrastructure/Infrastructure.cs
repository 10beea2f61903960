/*
 * Keeps one process-wide ClientNDDADevice reference in a public static field that any caller can
 * read or replace; like any static reference, it stays null until assigned.
 */
using System.Windows;
using Unity;
using ProLink.Core.Client;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Microsoft.Practices.Composite.Presentation.Regions;
using Microsoft.Practices.Composite.Logging;
using log4net;
using log4net.Config;
using log4net.Appender;
using ProLink.Core;

namespace ProLink.Infrastructure
{
    /// <summary>
    /// Members are reached through the type itself, so every caller sees the same stored device.
    /// </summary>
    public class Infrastructure
    {
        /// <summary>
        /// Stores temporary reference to DeviceUnderTest global object
        /// </summary>
        public static ClientNDDADevice _DeviceUnderTest;
    }
}
