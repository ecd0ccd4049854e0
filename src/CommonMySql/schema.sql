-- The tables of the server's database that the client reads and writes (Common.MySql).
-- Every table names a channel by dev_type, dev_id, unit_id and chl_id, as Common.Channel does;
-- unit_id is the channel's own unit (0 on Plus devices). Loading this file twice changes nothing.

-- The tests the server started on each channel, and the table each test's data goes to. The
-- channel's current test is the one with the highest test_id. Written by the server.
CREATE TABLE IF NOT EXISTS channel_test (
    dev_type   TINYINT UNSIGNED  NOT NULL,
    dev_id     SMALLINT UNSIGNED NOT NULL,
    unit_id    TINYINT UNSIGNED  NOT NULL,
    chl_id     INT               NOT NULL,
    test_id    INT UNSIGNED      NOT NULL,
    data_table VARCHAR(64)       NOT NULL DEFAULT '',
    PRIMARY KEY (dev_type, dev_id, unit_id, chl_id, test_id)
);

-- The XML texts filed with a test on a channel (Common.StepStartXmlInfo). A start, a step reset,
-- a move or a continue adds a row; the newest row of a test is the one in force.
CREATE TABLE IF NOT EXISTS step_xml_info (
    id               BIGINT UNSIGNED   NOT NULL AUTO_INCREMENT,
    dev_type         TINYINT UNSIGNED  NOT NULL,
    dev_id           SMALLINT UNSIGNED NOT NULL,
    unit_id          TINYINT UNSIGNED  NOT NULL,
    chl_id           INT               NOT NULL,
    test_id          INT UNSIGNED      NOT NULL,
    data_table       VARCHAR(64)       NOT NULL,
    step_file_name   VARCHAR(260)      NOT NULL,
    step_xml         MEDIUMTEXT        NOT NULL,
    advanced_prt_xml MEDIUMTEXT        NOT NULL,
    adapter_xml      MEDIUMTEXT        NOT NULL,
    adapter_map_xml  MEDIUMTEXT        NOT NULL,
    version          INT               NOT NULL,
    PRIMARY KEY (id),
    KEY channel_test_key (dev_type, dev_id, unit_id, chl_id, test_id)
);

-- The external adapter configuration a ZWJ (main unit) reports, as the XML text
-- <AdapterConfig GUID="..."><Signal Plc=".." Level=".." GloIndex=".."/>...</AdapterConfig>.
CREATE TABLE IF NOT EXISTS zwj_adapter_config (
    dev_type   TINYINT UNSIGNED  NOT NULL,
    dev_id     SMALLINT UNSIGNED NOT NULL,
    config_xml MEDIUMTEXT        NOT NULL,
    PRIMARY KEY (dev_type, dev_id)
);

-- The adapter signals mapped to each channel (Common.AdapterMapItem), one row a signal, with the
-- GUID of the adapter configuration the map was made for. The client also creates this table
-- itself (MySql.CreateExternalAdapterMapTable), with this same definition.
CREATE TABLE IF NOT EXISTS external_adapter_map (
    dev_type  TINYINT UNSIGNED  NOT NULL,
    dev_id    SMALLINT UNSIGNED NOT NULL,
    unit_id   TINYINT UNSIGNED  NOT NULL,
    chl_id    INT               NOT NULL,
    glo_index INT               NOT NULL,
    plc_index INT               NOT NULL,
    level     INT               NOT NULL,
    guid      VARCHAR(36)       NOT NULL,
    PRIMARY KEY (dev_type, dev_id, unit_id, chl_id, glo_index)
);

-- The buses a channel uses in place of a step's bus indices (Common.BusIndexMap): bus_type 'CAN'
-- or 'RS485', seq the position of the step's index (from 0), msg_chl the message channel of a CAN
-- bus (0 for RS485).
CREATE TABLE IF NOT EXISTS bus_index_map (
    dev_type  TINYINT UNSIGNED  NOT NULL,
    dev_id    SMALLINT UNSIGNED NOT NULL,
    unit_id   TINYINT UNSIGNED  NOT NULL,
    chl_id    INT               NOT NULL,
    bus_type  VARCHAR(5)        NOT NULL,
    seq       INT               NOT NULL,
    bus_index TINYINT UNSIGNED  NOT NULL,
    msg_chl   TINYINT UNSIGNED  NOT NULL DEFAULT 0,
    PRIMARY KEY (dev_type, dev_id, unit_id, chl_id, bus_type, seq)
);

-- The CAN sampling points and buses of a channel's aux DBCs (Common.AuxCanIndexMap): kind
-- 'SAMPLING' or 'BUS', seq the position in that list (from 0).
CREATE TABLE IF NOT EXISTS aux_can_index_map (
    dev_type  TINYINT UNSIGNED  NOT NULL,
    dev_id    SMALLINT UNSIGNED NOT NULL,
    unit_id   TINYINT UNSIGNED  NOT NULL,
    chl_id    INT               NOT NULL,
    kind      VARCHAR(8)        NOT NULL,
    seq       INT               NOT NULL,
    can_index INT               NOT NULL,
    PRIMARY KEY (dev_type, dev_id, unit_id, chl_id, kind, seq)
);
