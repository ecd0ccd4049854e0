using System.Linq;
using Common;
using Network;
using Xunit;

namespace Network.Tests
{
    /// <summary>
    /// Connection and discovery (J1, J3): the client logs in and learns the devices of the
    /// stand-in server's table.
    /// </summary>
    public class ConnectionJobTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture _f;

        public ConnectionJobTests(StandInFixture f)
        {
            _f = f;
        }

        [Fact]
        public void TheClientLogsInAndLearnsTheDevicesWithTheirChannels()
        {
            Assert.True(_f.Client.Connected);
            Assert.Equal(2064, (int)_f.Client.SvrVersion);
            Device classic = _f.Client.LookForDev(DevType.type.BTS82, 1);
            Device plus = _f.Client.LookForDev(DevType.type.BTS85, 3);
            Assert.True(classic.IsOnline);
            Assert.True(plus.IsOnline);
            Assert.False(_f.Client.LookForDev(DevType.type.BTS85, 4).IsOnline);
            Assert.Equal(16, _f.Client.LookForAllChls(DevType.type.BTS82).Count(c => c.DevID == 1));
            Assert.Contains(_f.Client.LookForAllChls(DevType.type.BTS85), c => c.DevID == 3);
        }
    }
}
