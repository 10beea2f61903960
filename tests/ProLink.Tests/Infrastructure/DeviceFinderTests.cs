/*
 * Checks that DeviceFinder.PollDevice resolves a connection string's channel type through the
 * start's container. A simulated channel gives one device at the given address, and an unknown
 * type still completes the poll, at 100 progress, without a device list.
 */
using System;
using System.Threading;
using ProLink.Core.Client.Connection;
using ProLink.Infrastructure;
using Xunit;

namespace ProLink.Tests.Infrastructure
{
    public class DeviceFinderTests
    {
        /// <summary>
        /// The poll completes through the DevicePollCompleted event, so the helper waits up to 30 s
        /// on a reset event and then returns the arguments of that completion.
        /// </summary>
        private static DevicePollEventArgs Poll(string connectionString)
        {
            var finder = new DeviceFinder(StartRegistrations.Create());
            DevicePollEventArgs completed = null;
            var done = new ManualResetEventSlim();
            finder.DevicePollCompleted += (sender, args) => { completed = args; done.Set(); };
            // No sender is passed; only the connection string drives the poll.
            finder.PollDevice(null, connectionString);
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            return completed;
        }

        [Fact]
        public void PollDevice_FindsTheSimulatedDeviceThroughTheRegistry()
        {
            DevicePollEventArgs completed = Poll("CONNECTION_TYPE=galravio.simulation;ADDRESS=3;");

            Assert.True(completed.IsPollStoped);
            var device = Assert.Single(completed.DeviceList);
            Assert.Equal(3, device.Address);
            Assert.Equal("Simulation-Device-3", device.DeviceTag);
        }

        [Fact]
        public void PollDevice_ConnectionTypeTheRegistryLacks_CompletesWithoutAList()
        {
            DevicePollEventArgs completed = Poll("CONNECTION_TYPE=no.such.channel;ADDRESS=3;");

            Assert.True(completed.IsPollStoped);
            Assert.Null(completed.DeviceList);
            Assert.Equal(100, completed.Progress);
        }
    }
}
