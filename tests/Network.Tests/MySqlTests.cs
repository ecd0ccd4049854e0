/*
 * Checks the SQL helpers of MySql against a live database, seeding rows through TestDb and then
 * reading them back with the helpers. Each test gets its own random device ID, and the constructor
 * and Dispose both delete that device's rows from every table the tests touch. So a test starts
 * and ends with no rows for its device, even after an earlier run failed.
 * XmlInfoIsFiledForItsChannelAndTestOnly follows one channel's XML through a start, a reset and a
 * move. MapsComeBackPerChannel seeds map rows for some channels and checks which channels get them
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Xunit;

namespace Network.Tests
{
    /// <summary>
    /// The query rules a start, reset, move and continue rest on, against the MariaDB that
    /// .ci/db-setup.sh prepares on 127.0.0.1.
    /// </summary>
    public class MySqlTests : IDisposable
    {
        private const string SvrIP = "127.0.0.1";
        private const DevType.type Type = DevType.type.BTS83;

        // A device of its own for each test, so that runs and tests leave each other's rows alone.
        private readonly ushort _devID = (ushort)new Random().Next(50000, 65000);

        public MySqlTests()
        {
            DeleteRows();
        }

        public void Dispose()
        {
            DeleteRows();
        }

        [Fact]
        public void XmlInfoIsFiledForItsChannelAndTestOnly()
        {
            uint devUid = ValueValidate.MakeDevUid((byte)Type, _devID);
            // Channel 3 of unit 1 is on test 501, with data table data_501.
            TestDb.Exec("INSERT INTO channel_test VALUES (@p0, @p1, 1, 3, 501, 'data_501')", (byte)Type, _devID);

            // A start: the test ID of channel 3 comes with the XML, its data table from the server.
            StepStartXmlInfo start = new StepStartXmlInfo("a.xml", "<Steps>1</Steps>", "<Prt/>", 2);
            start.ListChlTestID.Add(Tuple.Create(devUid, 1u, 3, 501u));
            MySql.UpdateXmlInfo(start, "<AdapterConfig/>", "<AdapterRtDf/>", SvrIP, (byte)Type, _devID, 1);

            // The last argument picks a stored record by age: 0 is the newest.
            StepStartXmlInfo read = MySql.GetXmlInfoFromSql(SvrIP, (byte)Type, _devID, 1, 3, 501, 0);
            Assert.Equal("<Steps>1</Steps>", read.StepXmlInfo);
            Assert.Equal("<AdapterConfig/>", read.AdapterXmlInfo);
            Assert.Equal(2, read.Version);
            Assert.Equal(Tuple.Create(devUid, 1u, 3, 501u), read.ListChlTestID.Single());
            // Test ID 0 still finds channel 3's table.
            Assert.Equal("data_501", MySql.GetXmlInfoTableNameFromSql(SvrIP, (byte)Type, _devID, 1, 3, 0, 0));
            // Channel 4 has no channel_test row yet, so nothing is found.
            Assert.Null(MySql.GetXmlInfoFromSql(SvrIP, (byte)Type, _devID, 1, 4, 0, 0));
            Assert.Null(MySql.GetXmlInfoFromSql(SvrIP, (byte)Type, _devID, 1, 3, 502, 0));

            // A step reset of channel 3 (not listed in the XML): filed under its current test,
            // newest first.
            MySql.UpdateXmlInfo(new StepStartXmlInfo("b.xml", "<Steps>2</Steps>", ""), "", "", SvrIP, (byte)Type, _devID, 1, 3);
            Assert.Equal("<Steps>2</Steps>", MySql.GetXmlInfoFromSql(SvrIP, (byte)Type, _devID, 1, 3, 501, 0).StepXmlInfo);
            // Index 1 reaches the older record from the start.
            Assert.Equal("<Steps>1</Steps>", MySql.GetXmlInfoFromSql(SvrIP, (byte)Type, _devID, 1, 3, 501, 1).StepXmlInfo);

            // A move to channel 4: the new test there keeps channel 3's data table.
            TestDb.Exec("INSERT INTO channel_test VALUES (@p0, @p1, 1, 4, 777, 'data_777')", (byte)Type, _devID);
            // 777 comes from the row just inserted for channel 4.
            uint testID = MySql.GetCurrTestID(SvrIP, (byte)Type, _devID, 1, 4);
            Assert.Equal(777u, testID);
            // Test 0 on channel 3 yields the newest record, the reset's <Steps>2</Steps>.
            StepStartXmlInfo moved = MySql.GetXmlInfoFromSql(SvrIP, (byte)Type, _devID, 1, 3, 0, 0);
            // Replacing the list files the update under channel 4, test 777.
            moved.ListChlTestID = new List<Tuple<uint, uint, int, uint>> { Tuple.Create(devUid, 1u, 4, testID) };
            string table = MySql.GetXmlInfoTableNameFromSql(SvrIP, (byte)Type, _devID, 1, 3, 0, 0);
            // Passing channel 3's table (data_501) keeps it for channel 4's new test.
            MySql.UpdateXmlInfo(moved, moved.AdapterXmlInfo, moved.AdapterMapXmlInfo, SvrIP, (byte)Type, _devID, 1, table, 0);
            Assert.Equal("<Steps>2</Steps>", MySql.GetXmlInfoFromSql(SvrIP, (byte)Type, _devID, 1, 4, 777, 0).StepXmlInfo);
            Assert.Equal("data_501", MySql.GetXmlInfoTableNameFromSql(SvrIP, (byte)Type, _devID, 1, 4, 777, 0));
        }

        [Fact]
        public void MapsComeBackPerChannel()
        {
            Channel c1 = NewChannel(1), c2 = NewChannel(2), c3 = NewChannel(3), c4 = NewChannel(4);
            List<Channel> all = new List<Channel> { c1, c2, c3, c4 };
            // Bus indices for channel 1 only, stored out of order.
            TestDb.Exec("INSERT INTO bus_index_map VALUES (@p0, @p1, 1, 1, 'CAN', 1, 7, 2), (@p0, @p1, 1, 1, 'CAN', 0, 5, 1)," +
                " (@p0, @p1, 1, 1, 'RS485', 0, 9, 0)", (byte)Type, _devID);
            // Aux CAN points for channel 2 only.
            TestDb.Exec("INSERT INTO aux_can_index_map VALUES (@p0, @p1, 1, 2, 'SAMPLING', 0, 4), (@p0, @p1, 1, 2, 'BUS', 0, 6)", (byte)Type, _devID);
            // Channels 1 and 3 map the same signals, channel 2 others, channel 4 none.
            TestDb.Exec("INSERT INTO external_adapter_map VALUES (@p0, @p1, 1, 1, 0, 1, 1, 'g'), (@p0, @p1, 1, 3, 0, 1, 1, 'g')," +
                " (@p0, @p1, 1, 2, 1, 1, 2, 'g')", (byte)Type, _devID);

            // Only channel 1 has bus rows, so exactly one map comes back.
            BusIndexMap bus = Assert.Single(MySql.GetListBusIndexMap(SvrIP, all));
            Assert.Equal(1, bus.ChlID);
            // The rows were stored with order values 1 then 0; the result is sorted by that value,
            // giving CAN 5, 7 and message channels 1, 2.
            Assert.Equal(new byte[] { 5, 7 }, bus.ListCanBusIndex);
            Assert.Equal(new byte[] { 1, 2 }, bus.ListMsgChl);
            Assert.Equal(new byte[] { 9 }, bus.ListRs485BusIndex);

            AuxCanIndexMap aux = Assert.Single(MySql.GetAllListAuxCANBusIndexMap(SvrIP, all));
            Assert.Equal(2, aux.ChlID);
            Assert.Equal(new[] { 4 }, aux.ListCanSamplingIndex);
            Assert.Equal(new[] { 6 }, aux.ListCanBusIndex);

            Dictionary<int, List<AdapterMapItem>> groups = MySql.GetChlSameAdapterMap(SvrIP, all);
            // Channels with identical signal rows share one group (1 and 3). Channel 4, with no
            // rows, still forms a group of its own.
            Assert.Equal(new[] { "1,3", "2", "4" }, groups.Values.Select(g => string.Join(",", g.Select(p => p.ChlID))));
            Assert.Null(MySql.GetAdapterMap(SvrIP, c4));

            // Channel 4's map as a device reports it, filed under the device's adapter GUID.
            Guid guid = Guid.NewGuid();
            TestDb.Exec("INSERT INTO zwj_adapter_config VALUES (@p0, @p1, @p2)", (byte)Type, _devID,
                "<AdapterConfig GUID=\"" + guid + "\"><Signal Plc=\"1\" Level=\"1\" GloIndex=\"0\"/><Signal Plc=\"1\" Level=\"2\" GloIndex=\"1\"/></AdapterConfig>");
            AdapterInfo config = MySql.GetZwjExternalAdapterConfig(SvrIP, (byte)Type, _devID);
            // The fourth item belongs to channel 4, following the order of the channel list.
            AdapterMapItem item4 = MySql.GetAllListAdapterMapItem(SvrIP, all)[3];
            // Adds the second signal, the one with Level 2.
            item4.ListSignalItem.Add(config.ListReadElement[1]);
            MySql.UpdateExternalAdapterMap(SvrIP, new List<AdapterMapItem> { item4 });
            AdapterMapItem stored = MySql.GetAdapterMap(SvrIP, c4);
            // The stored map takes the GUID from the device's adapter config.
            Assert.Equal(guid.ToString(), stored.GUID);
            Assert.Equal(2, stored.ListSignalItem.Single().Level);
        }

        private Channel NewChannel(int chl)
        {
            return new Channel { DevType = Type, DevID = _devID, UnitID = 1, ChlID = chl, SvrIP = SvrIP };
        }

        private void DeleteRows()
        {
            foreach (string table in new[] { "channel_test", "step_xml_info", "zwj_adapter_config", "external_adapter_map", "bus_index_map", "aux_can_index_map" })
            {
                // The table name is concatenated from the fixed list above; only the device values
                // are bound as parameters.
                TestDb.Exec("DELETE FROM " + table + " WHERE dev_type = @p0 AND dev_id = @p1", (byte)Type, _devID);
            }
        }
    }
}
