using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using MySqlConnector;

namespace Common
{
    /// <summary>
    /// The client's direct access to the server's MariaDB database (tables in
    /// src/CommonMySql/schema.sql). The server is the address the caller passes; port, user,
    /// password and database come from the settings BTS_DB_PORT, BTS_DB_USER, BTS_DB_PASSWORD and
    /// BTS_DB_NAME (defaults 3306, bts, bts, bts). A failed query is logged and answers as if
    /// nothing were stored.
    /// </summary>
    public static class MySql
    {
        // The same definition as in schema.sql: the client may meet a server whose database
        // lacks the table.
        private const string ExternalAdapterMapDdl =
            "CREATE TABLE IF NOT EXISTS external_adapter_map (" +
            " dev_type TINYINT UNSIGNED NOT NULL," +
            " dev_id SMALLINT UNSIGNED NOT NULL," +
            " unit_id TINYINT UNSIGNED NOT NULL," +
            " chl_id INT NOT NULL," +
            " glo_index INT NOT NULL," +
            " plc_index INT NOT NULL," +
            " level INT NOT NULL," +
            " guid VARCHAR(36) NOT NULL," +
            " PRIMARY KEY (dev_type, dev_id, unit_id, chl_id, glo_index))";

        private const string ChannelKey =
            "dev_type = @devType AND dev_id = @devID AND unit_id = @unitID AND chl_id = @chlID";

        private const string XmlInfoColumns =
            "dev_type, dev_id, unit_id, chl_id, test_id, data_table, step_file_name, step_xml, " +
            "advanced_prt_xml, adapter_xml, adapter_map_xml, version";

        #region Adapter configuration

        /// <summary>
        /// The external adapter configuration XML stored for a ZWJ; empty when there is none.
        /// </summary>
        public static string GetZwjExternalAdapterConfigXmlStr(string svrIP, byte devType, int devID)
        {
            return Run(svrIP, "reading the adapter configuration", string.Empty,
                conn => ReadAdapterConfigXml(conn, devType, devID));
        }

        /// <summary>
        /// The external adapter configuration stored for a ZWJ, its signals in GloIndex order;
        /// null when there is none or its XML cannot be read.
        /// </summary>
        public static AdapterInfo GetZwjExternalAdapterConfig(string svrIP, byte devType, int devID)
        {
            string xml = GetZwjExternalAdapterConfigXmlStr(svrIP, devType, devID);
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            try
            {
                XElement root = XElement.Parse(xml);
                AdapterInfo info = new AdapterInfo();
                info.GUID = NormalGuid((string)root.Attribute("GUID"));
                int position = 0;
                foreach (XElement signal in root.Elements("Signal"))
                {
                    info.ListReadElement.Add(new AdapterReadElement
                    {
                        PlcIndex = (int?)signal.Attribute("Plc") ?? 0,
                        Level = (int?)signal.Attribute("Level") ?? 0,
                        GloIndex = (int?)signal.Attribute("GloIndex") ?? position,
                    });
                    position++;
                }
                // Callers index the list by GloIndex.
                info.ListReadElement = info.ListReadElement.OrderBy(p => p.GloIndex).ToList();
                return info;
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException)
            {
                LogFile.LogErr(string.Format("Adapter configuration of device {0}-{1} on {2} is not readable: {3}",
                    devType, devID, svrIP, ex.Message));
                return null;
            }
        }

        #endregion

        #region Adapter maps

        /// <summary>
        /// Creates the adapter map table when the database lacks it.
        /// </summary>
        public static void CreateExternalAdapterMapTable(string svrIP)
        {
            Run(svrIP, "creating the adapter map table", 0, conn =>
            {
                using (MySqlCommand cmd = new MySqlCommand(ExternalAdapterMapDdl, conn))
                {
                    return cmd.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// The adapter map of every channel, in the order given; a channel with nothing mapped
        /// gets an item without signals.
        /// </summary>
        public static List<AdapterMapItem> GetAllListAdapterMapItem(string svrIP, List<Channel> listChl)
        {
            List<Channel> channels = UniqueChannels(listChl);
            Dictionary<Channel, AdapterMapItem> items = channels.ToDictionary(chl => chl, chl => new AdapterMapItem
            {
                DevUid = chl.DevUid,
                UnitID = chl.UnitID,
                ChlID = chl.ChlID,
            });
            const string sql = "SELECT unit_id, chl_id, glo_index, plc_index, level, guid FROM external_adapter_map" +
                " WHERE dev_type = @devType AND dev_id = @devID ORDER BY unit_id, chl_id, glo_index";
            Run(svrIP, "reading the adapter maps", 0, conn =>
            {
                ReadChannelRows(conn, sql, channels, (chl, reader) =>
                {
                    AdapterMapItem item = items[chl];
                    item.GUID = reader.GetString("guid");
                    item.ListSignalItem.Add(new AdapterReadElement
                    {
                        GloIndex = reader.GetInt32("glo_index"),
                        PlcIndex = reader.GetInt32("plc_index"),
                        Level = reader.GetInt32("level"),
                    });
                });
                return 0;
            });
            return channels.Select(chl => items[chl]).ToList();
        }

        /// <summary>
        /// The adapter maps of those of the channels that have signals mapped.
        /// </summary>
        public static List<AdapterMapItem> GetListAdapterMapItem(string svrIP, List<Channel> listChl)
        {
            return GetAllListAdapterMapItem(svrIP, listChl).Where(p => p.HasValue()).ToList();
        }

        /// <summary>
        /// The adapter map of one channel; null when it has no signals mapped.
        /// </summary>
        public static AdapterMapItem GetAdapterMap(string svrIP, Channel chl)
        {
            return GetListAdapterMapItem(svrIP, new List<Channel> { chl }).FirstOrDefault();
        }

        /// <summary>
        /// The channels grouped by identical mapped signals (channels without signals form one
        /// group too), numbered from 0 in the order of each group's first channel.
        /// </summary>
        public static Dictionary<int, List<AdapterMapItem>> GetChlSameAdapterMap(string svrIP, List<Channel> listChl)
        {
            Dictionary<int, List<AdapterMapItem>> groups = new Dictionary<int, List<AdapterMapItem>>();
            Dictionary<string, int> groupOfSignals = new Dictionary<string, int>();
            foreach (AdapterMapItem item in GetAllListAdapterMapItem(svrIP, listChl))
            {
                string signals = string.Join(";", item.ListSignalItem.Select(p => p.PlcIndex + "," + p.Level + "," + p.GloIndex));
                int group;
                if (!groupOfSignals.TryGetValue(signals, out group))
                {
                    group = groups.Count;
                    groupOfSignals.Add(signals, group);
                    groups.Add(group, new List<AdapterMapItem>());
                }
                groups[group].Add(item);
            }
            return groups;
        }

        /// <summary>
        /// Replaces the stored adapter map of each item's channel with the item's signals. An
        /// item without a GUID is filed under the GUID of its device's adapter configuration.
        /// </summary>
        public static void UpdateExternalAdapterMap(string svrIP, List<AdapterMapItem> mapInfos)
        {
            if (mapInfos == null || mapInfos.Count == 0)
            {
                return;
            }
            Run(svrIP, "writing the adapter maps", 0, conn =>
            {
                using (MySqlTransaction tx = conn.BeginTransaction())
                {
                    foreach (AdapterMapItem item in mapInfos.Where(p => p != null))
                    {
                        byte devType = ValueValidate.GetDevTypeFromDevUid(item.DevUid);
                        ushort devID = ValueValidate.GetDevIDFromDevUid(item.DevUid);
                        string guid = item.GUID;
                        if (string.IsNullOrEmpty(guid))
                        {
                            guid = AdapterConfigGuid(ReadAdapterConfigXml(conn, devType, devID, tx));
                        }
                        using (MySqlCommand delete = new MySqlCommand("DELETE FROM external_adapter_map WHERE " + ChannelKey, conn, tx))
                        {
                            AddChannelKey(delete, devType, devID, item.UnitID, item.ChlID);
                            delete.ExecuteNonQuery();
                        }
                        foreach (AdapterReadElement signal in item.ListSignalItem)
                        {
                            using (MySqlCommand insert = new MySqlCommand(
                                "INSERT INTO external_adapter_map (dev_type, dev_id, unit_id, chl_id, glo_index, plc_index, level, guid)" +
                                " VALUES (@devType, @devID, @unitID, @chlID, @gloIndex, @plcIndex, @level, @guid)", conn, tx))
                            {
                                AddChannelKey(insert, devType, devID, item.UnitID, item.ChlID);
                                insert.Parameters.AddWithValue("@gloIndex", signal.GloIndex);
                                insert.Parameters.AddWithValue("@plcIndex", signal.PlcIndex);
                                insert.Parameters.AddWithValue("@level", signal.Level);
                                insert.Parameters.AddWithValue("@guid", guid ?? string.Empty);
                                insert.ExecuteNonQuery();
                            }
                        }
                    }
                    tx.Commit();
                }
                return 0;
            });
        }

        #endregion

        #region Bus-index maps

        /// <summary>
        /// The bus-index maps of those of the channels that have one, in the order given.
        /// </summary>
        public static List<BusIndexMap> GetListBusIndexMap(string svrIP, List<Channel> listChl)
        {
            List<Channel> channels = UniqueChannels(listChl);
            Dictionary<Channel, BusIndexMap> maps = new Dictionary<Channel, BusIndexMap>();
            const string sql = "SELECT unit_id, chl_id, bus_type, bus_index, msg_chl FROM bus_index_map" +
                " WHERE dev_type = @devType AND dev_id = @devID ORDER BY unit_id, chl_id, bus_type, seq";
            Run(svrIP, "reading the bus-index maps", 0, conn =>
            {
                ReadChannelRows(conn, sql, channels, (chl, reader) =>
                {
                    BusIndexMap map;
                    if (!maps.TryGetValue(chl, out map))
                    {
                        map = new BusIndexMap
                        {
                            DevUid = chl.DevUid,
                            UnitID = chl.UnitID,
                            ChlID = chl.ChlID,
                            UnitIDDisplay = chl.UnitIDDisplay,
                            ChlIDDisplay = chl.ChlID,
                        };
                        maps.Add(chl, map);
                    }
                    byte busIndex = reader.GetByte("bus_index");
                    if (string.Equals(reader.GetString("bus_type"), "RS485", StringComparison.OrdinalIgnoreCase))
                    {
                        map.ListRs485BusIndex.Add(busIndex);
                    }
                    else
                    {
                        map.ListCanBusIndex.Add(busIndex);
                        map.ListMsgChl.Add(reader.GetByte("msg_chl"));
                    }
                });
                return 0;
            });
            return channels.Where(maps.ContainsKey).Select(chl => maps[chl]).ToList();
        }

        /// <summary>
        /// The aux CAN sampling points and buses of those of the channels that have them, in the
        /// order given.
        /// </summary>
        public static List<AuxCanIndexMap> GetAllListAuxCANBusIndexMap(string svrIP, List<Channel> listChl)
        {
            List<Channel> channels = UniqueChannels(listChl);
            Dictionary<Channel, AuxCanIndexMap> maps = new Dictionary<Channel, AuxCanIndexMap>();
            const string sql = "SELECT unit_id, chl_id, kind, can_index FROM aux_can_index_map" +
                " WHERE dev_type = @devType AND dev_id = @devID ORDER BY unit_id, chl_id, kind, seq";
            Run(svrIP, "reading the aux CAN maps", 0, conn =>
            {
                ReadChannelRows(conn, sql, channels, (chl, reader) =>
                {
                    AuxCanIndexMap map;
                    if (!maps.TryGetValue(chl, out map))
                    {
                        map = new AuxCanIndexMap
                        {
                            DevUid = chl.DevUid,
                            UnitIDDisplay = chl.UnitIDDisplay,
                            ChlID = chl.ChlID,
                        };
                        maps.Add(chl, map);
                    }
                    int canIndex = reader.GetInt32("can_index");
                    if (string.Equals(reader.GetString("kind"), "SAMPLING", StringComparison.OrdinalIgnoreCase))
                    {
                        map.ListCanSamplingIndex.Add(canIndex);
                    }
                    else
                    {
                        map.ListCanBusIndex.Add(canIndex);
                    }
                });
                return 0;
            });
            return channels.Where(maps.ContainsKey).Select(chl => maps[chl]).ToList();
        }

        #endregion

        #region Tests and their XML

        /// <summary>
        /// The current test of a channel (the highest test ID the server filed for it); 0 when
        /// there is none.
        /// </summary>
        public static uint GetCurrTestID(string svrIP, byte devType, int devID, int unit, int chl)
        {
            return Run(svrIP, "reading the current test", 0u,
                conn => ReadCurrTestID(conn, null, devType, (ushort)devID, (byte)unit, chl));
        }

        /// <summary>
        /// The XML filed for a test on a channel: testID 0 takes the channel's newest record
        /// whatever its test; older skips that many newer records. Null when there is none.
        /// </summary>
        public static StepStartXmlInfo GetXmlInfoFromSql(string svrIP, byte devType, ushort devID, byte unit, int chl, int testID, int older)
        {
            return Run(svrIP, "reading the step XML", (StepStartXmlInfo)null, conn =>
            {
                using (MySqlCommand cmd = XmlInfoQuery(conn, XmlInfoColumns, devType, devID, unit, chl, testID, older))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return null;
                    }
                    StepStartXmlInfo info = new StepStartXmlInfo(reader.GetString("step_file_name"), reader.GetString("step_xml"),
                        reader.GetString("advanced_prt_xml"), reader.GetInt32("version"));
                    info.AdapterXmlInfo = reader.GetString("adapter_xml");
                    info.AdapterMapXmlInfo = reader.GetString("adapter_map_xml");
                    info.ListChlTestID.Add(new Tuple<uint, uint, int, uint>(
                        ValueValidate.MakeDevUid(reader.GetByte("dev_type"), reader.GetUInt16("dev_id")),
                        reader.GetByte("unit_id"), reader.GetInt32("chl_id"), reader.GetUInt32("test_id")));
                    return info;
                }
            });
        }

        /// <summary>
        /// The data table named by the record <see cref="GetXmlInfoFromSql"/> picks with the same
        /// arguments; empty when there is none.
        /// </summary>
        public static string GetXmlInfoTableNameFromSql(string svrIP, byte devType, ushort devID, byte unit, int chl, int testID, int older)
        {
            return Run(svrIP, "reading the data table of a test", string.Empty, conn =>
            {
                using (MySqlCommand cmd = XmlInfoQuery(conn, "data_table", devType, devID, unit, chl, testID, older))
                {
                    object table = cmd.ExecuteScalar();
                    return table == null || table is DBNull ? string.Empty : (string)table;
                }
            });
        }

        /// <summary>
        /// Files the XML of a start for each channel of the device in xmlInfo.ListChlTestID,
        /// with the data table the server gave its test. adapterCfg and adapterMap are stored as
        /// the adapter configuration and map.
        /// </summary>
        public static void UpdateXmlInfo(StepStartXmlInfo xmlInfo, string adapterCfg, string adapterMap, string svrIP, byte devType, ushort devID, byte unit)
        {
            WriteXmlInfo(xmlInfo, adapterCfg, adapterMap, svrIP, devType, devID, unit, null, 0);
        }

        /// <summary>
        /// The same for one channel of the unit; its test comes from xmlInfo.ListChlTestID or,
        /// when not listed there, is the channel's current test.
        /// </summary>
        public static void UpdateXmlInfo(StepStartXmlInfo xmlInfo, string adapterCfg, string adapterMap, string svrIP, byte devType, ushort devID, byte unit, int chl)
        {
            WriteXmlInfo(xmlInfo, adapterCfg, adapterMap, svrIP, devType, devID, unit, null, chl);
        }

        /// <summary>
        /// The same with the data table given (a moved or continued test keeps writing to its
        /// old table); chl 0 takes every channel of the device in xmlInfo.ListChlTestID.
        /// </summary>
        public static void UpdateXmlInfo(StepStartXmlInfo xmlInfo, string adapterCfg, string adapterMap, string svrIP, byte devType, ushort devID, byte unit, string tableName, int chl)
        {
            WriteXmlInfo(xmlInfo, adapterCfg, adapterMap, svrIP, devType, devID, unit, tableName ?? string.Empty, chl);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Writes one step_xml_info row for each channel chosen (see UpdateXmlInfo); dataTable
        /// null takes each test's own table from channel_test.
        /// </summary>
        private static void WriteXmlInfo(StepStartXmlInfo xmlInfo, string adapterCfg, string adapterMap, string svrIP,
            byte devType, ushort devID, byte unit, string dataTable, int chl)
        {
            if (xmlInfo == null)
            {
                return;
            }
            uint devUid = ValueValidate.MakeDevUid(devType, devID);
            List<Tuple<uint, uint, int, uint>> listed = (xmlInfo.ListChlTestID ?? new List<Tuple<uint, uint, int, uint>>())
                .Where(p => p.Item1 == devUid && (chl <= 0 || (p.Item2 == unit && p.Item3 == chl)))
                .ToList();
            Run(svrIP, "writing the step XML", 0, conn =>
            {
                using (MySqlTransaction tx = conn.BeginTransaction())
                {
                    List<Tuple<byte, int, uint>> targets = listed.Select(p => Tuple.Create((byte)p.Item2, p.Item3, p.Item4)).ToList();
                    if (targets.Count == 0 && chl > 0)
                    {
                        targets.Add(Tuple.Create(unit, chl, ReadCurrTestID(conn, tx, devType, devID, unit, chl)));
                    }
                    foreach (Tuple<byte, int, uint> target in targets)
                    {
                        string table = dataTable ?? ReadDataTable(conn, tx, devType, devID, target.Item1, target.Item2, target.Item3);
                        using (MySqlCommand insert = new MySqlCommand(
                            "INSERT INTO step_xml_info (" + XmlInfoColumns + ") VALUES (@devType, @devID, @unitID, @chlID, @testID," +
                            " @dataTable, @stepFileName, @stepXml, @advancedPrtXml, @adapterXml, @adapterMapXml, @version)", conn, tx))
                        {
                            AddChannelKey(insert, devType, devID, target.Item1, target.Item2);
                            insert.Parameters.AddWithValue("@testID", target.Item3);
                            insert.Parameters.AddWithValue("@dataTable", table);
                            insert.Parameters.AddWithValue("@stepFileName", xmlInfo.StepFileName ?? string.Empty);
                            insert.Parameters.AddWithValue("@stepXml", xmlInfo.StepXmlInfo ?? string.Empty);
                            insert.Parameters.AddWithValue("@advancedPrtXml", xmlInfo.AdvancedPrtXmlInfo ?? string.Empty);
                            insert.Parameters.AddWithValue("@adapterXml", adapterCfg ?? string.Empty);
                            insert.Parameters.AddWithValue("@adapterMapXml", adapterMap ?? string.Empty);
                            insert.Parameters.AddWithValue("@version", xmlInfo.Version);
                            insert.ExecuteNonQuery();
                        }
                    }
                    tx.Commit();
                }
                return 0;
            });
        }

        /// <summary>
        /// The query of the step_xml_info record a channel, test and age pick (see
        /// GetXmlInfoFromSql), selecting columns.
        /// </summary>
        private static MySqlCommand XmlInfoQuery(MySqlConnection conn, string columns, byte devType, ushort devID, byte unit, int chl, int testID, int older)
        {
            MySqlCommand cmd = new MySqlCommand("SELECT " + columns + " FROM step_xml_info WHERE " + ChannelKey +
                " AND (@testID = 0 OR test_id = @testID) ORDER BY id DESC LIMIT 1 OFFSET @older", conn);
            AddChannelKey(cmd, devType, devID, unit, chl);
            cmd.Parameters.AddWithValue("@testID", (uint)testID);
            cmd.Parameters.AddWithValue("@older", Math.Max(older, 0));
            return cmd;
        }

        private static uint ReadCurrTestID(MySqlConnection conn, MySqlTransaction tx, byte devType, ushort devID, byte unit, int chl)
        {
            using (MySqlCommand cmd = new MySqlCommand("SELECT MAX(test_id) FROM channel_test WHERE " + ChannelKey, conn, tx))
            {
                AddChannelKey(cmd, devType, devID, unit, chl);
                object testID = cmd.ExecuteScalar();
                return testID == null || testID is DBNull ? 0u : Convert.ToUInt32(testID);
            }
        }

        private static string ReadDataTable(MySqlConnection conn, MySqlTransaction tx, byte devType, ushort devID, byte unit, int chl, uint testID)
        {
            using (MySqlCommand cmd = new MySqlCommand("SELECT data_table FROM channel_test WHERE " + ChannelKey + " AND test_id = @testID", conn, tx))
            {
                AddChannelKey(cmd, devType, devID, unit, chl);
                cmd.Parameters.AddWithValue("@testID", testID);
                object table = cmd.ExecuteScalar();
                return table == null || table is DBNull ? string.Empty : (string)table;
            }
        }

        private static string ReadAdapterConfigXml(MySqlConnection conn, byte devType, int devID, MySqlTransaction tx = null)
        {
            using (MySqlCommand cmd = new MySqlCommand(
                "SELECT config_xml FROM zwj_adapter_config WHERE dev_type = @devType AND dev_id = @devID", conn, tx))
            {
                cmd.Parameters.AddWithValue("@devType", devType);
                cmd.Parameters.AddWithValue("@devID", devID);
                object xml = cmd.ExecuteScalar();
                return xml == null || xml is DBNull ? string.Empty : (string)xml;
            }
        }

        /// <summary>
        /// The GUID attribute of an adapter configuration XML; empty when it has none.
        /// </summary>
        private static string AdapterConfigGuid(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return string.Empty;
            }
            try
            {
                return NormalGuid((string)XElement.Parse(xml).Attribute("GUID"));
            }
            catch (XmlException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A GUID as Guid.ToString() writes it, the form the device's GUID is compared in.
        /// </summary>
        private static string NormalGuid(string text)
        {
            Guid guid;
            if (Guid.TryParse(text, out guid))
            {
                return guid.ToString();
            }
            return text ?? string.Empty;
        }

        /// <summary>
        /// Runs sql, which filters by @devType and @devID and selects unit_id and chl_id, once
        /// for each device of the channels, and hands each row to read with its channel. Rows of
        /// other channels are skipped.
        /// </summary>
        private static void ReadChannelRows(MySqlConnection conn, string sql, List<Channel> channels, Action<Channel, MySqlDataReader> read)
        {
            foreach (IGrouping<uint, Channel> device in channels.GroupBy(p => p.DevUid))
            {
                Dictionary<Tuple<byte, int>, Channel> byKey = new Dictionary<Tuple<byte, int>, Channel>();
                foreach (Channel chl in device)
                {
                    byKey[Tuple.Create(chl.UnitID, chl.ChlID)] = chl;
                }
                using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@devType", ValueValidate.GetDevTypeFromDevUid(device.Key));
                    cmd.Parameters.AddWithValue("@devID", ValueValidate.GetDevIDFromDevUid(device.Key));
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Channel chl;
                            if (byKey.TryGetValue(Tuple.Create(reader.GetByte("unit_id"), reader.GetInt32("chl_id")), out chl))
                            {
                                read(chl, reader);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The channels without nulls and repeats, in the order given.
        /// </summary>
        private static List<Channel> UniqueChannels(List<Channel> listChl)
        {
            if (listChl == null)
            {
                return new List<Channel>();
            }
            return listChl.Where(p => p != null)
                .GroupBy(p => Tuple.Create(p.DevUid, p.UnitID, p.ChlID))
                .Select(g => g.First())
                .ToList();
        }

        private static void AddChannelKey(MySqlCommand cmd, byte devType, ushort devID, byte unit, int chl)
        {
            cmd.Parameters.AddWithValue("@devType", devType);
            cmd.Parameters.AddWithValue("@devID", devID);
            cmd.Parameters.AddWithValue("@unitID", unit);
            cmd.Parameters.AddWithValue("@chlID", chl);
        }

        /// <summary>
        /// Opens a connection to the database on svrIP and runs work on it; a database error is
        /// logged and gives none.
        /// </summary>
        private static T Run<T>(string svrIP, string what, T none, Func<MySqlConnection, T> work)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(ConnectionString(svrIP)))
                {
                    conn.Open();
                    return work(conn);
                }
            }
            catch (MySqlException ex)
            {
                LogFile.LogErr(string.Format("Database on {0}, {1}: {2}", svrIP, what, ex.Message));
                return none;
            }
        }

        private static string ConnectionString(string svrIP)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder
            {
                Server = svrIP ?? string.Empty,
                Port = (uint)Setting("BTS_DB_PORT", 3306),
                UserID = Setting("BTS_DB_USER", "bts"),
                Password = Setting("BTS_DB_PASSWORD", "bts"),
                Database = Setting("BTS_DB_NAME", "bts"),
                CharacterSet = "utf8mb4",
                ConnectionTimeout = (uint)Setting("BTS_DB_CONNECT_TIMEOUT", 5),
            };
            return builder.ConnectionString;
        }

        private static string Setting(string name, string byDefault)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? byDefault : value;
        }

        private static int Setting(string name, int byDefault)
        {
            int value;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out value) && value > 0 ? value : byDefault;
        }

        #endregion
    }
}
