/*
 * Tests for KDCReaderWrapper: connecting and reading the reader's identity, erasing its memory and
 * rebooting it. Each test uses a COM port of its own because the KDC on a port keeps its state
 * from one test to the next. Connected builds a wrapper with Excel as the data destination and
 * fails the test unless Connect succeeds. The erase and reboot steps run in the background, so
 * WaitUntil polls their flags before the test checks the final state.
 */
using System.Threading;
using Setup;
using Xunit;

namespace ValneNex.Tests
{
    /// <summary>
    /// A KDC as the windows see it, connected through the KDC SDK stand-in.
    /// </summary>
    public class KDCReaderWrapperTests
    {
        /// <summary>
        /// A KDC on a port of the test's own, since a port's KDC keeps its state.
        /// </summary>
        private static KDCReaderWrapper Connected(string comPort)
        {
            KDCReaderWrapper wrapper = new KDCReaderWrapper(comPort, new KTSettings { dataDestination = DataDestination.Excel });
            Assert.True(wrapper.Connect());
            return wrapper;
        }

        /// <summary>
        /// Polls up to 100 times, 50 ms apart, so about five seconds. It then asserts the
        /// condition, so a step that has not finished by then fails the test.
        /// </summary>
        private static void WaitUntil(System.Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(done());
        }

        [Fact]
        public void EraseMemoryKeepsTheKDCBusyUntilItIsEmpty()
        {
            KDCReaderWrapper wrapper = Connected("COM101");
            Assert.True(wrapper.kdcReader.GetNumberOfStoredBarcode() > 0);

            // Holds the reader's lock during these checks, so any background erase that takes the
            // same lock waits until they are done.
            lock (wrapper.kdcReader)
            {
                wrapper.EraseMemory();
                Assert.True(wrapper.IsErasing);
                Assert.True(wrapper.IsBusy);
                Assert.Equal(KDCState.MEMORY_ERASING, wrapper.State);
            }

            WaitUntil(() => !wrapper.IsErasing);
            Assert.Equal(0, wrapper.kdcReader.GetNumberOfStoredBarcode());
            Assert.False(wrapper.IsBusy);
            Assert.Equal(KDCState.CONNECTED, wrapper.State);
        }

        [Fact]
        public void AConnectedKDCIsKnownByWhatItReports()
        {
            KDCReaderWrapper wrapper = Connected("COM103");
            Assert.Equal(wrapper.kdcReader.GetKDCModelName() + " " + wrapper.kdcReader.GetSerialNumber(), wrapper.nameANDnumber);
            Assert.Equal("Excel", wrapper.destination);
            // IsNewTypeByte is expected to follow whether the model is 2D.
            Assert.Equal(wrapper.kdcReader.IsModel2D(), wrapper.IsNewTypeByte);

            // A wrapper on LPT1 must fail to connect.
            Assert.False(new KDCReaderWrapper("LPT1", new KTSettings()).Connect());
        }

        [Fact]
        public void RebootConnectsAgainOnTheSamePort()
        {
            KDCReaderWrapper wrapper = Connected("COM105");
            // Resetting the device drops the connection, so the test knows the connection that
            // follows comes from Reboot.
            wrapper.kdcReader.ResetKDCDevice();
            Assert.False(wrapper.IsConnected());

            wrapper.Reboot();
            Assert.True(wrapper.IsBusy);
            WaitUntil(() => !wrapper.IsBusy);
            Assert.True(wrapper.IsConnected());
            Assert.Equal(KDCState.CONNECTED, wrapper.State);
        }
    }
}
