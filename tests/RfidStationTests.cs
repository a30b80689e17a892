using StationCommon = RFIDReaderTC.Commons.Common;
using Xunit;

namespace GARVOZA.Tests
{
    public class RfidStationTests
    {
        [Fact]
        public void CheckBarcode_MatchesAnyListedPrefix()
        {
            Assert.True(StationCommon.checkBarcode("TS,TI,TK", "ti0012345"));
            Assert.False(StationCommon.checkBarcode("TS,TI,TK", "TC0012345"));
            Assert.False(StationCommon.checkBarcode("TSBOX", "TS1"));
        }
    }
}
