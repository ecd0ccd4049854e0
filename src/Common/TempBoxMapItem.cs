namespace Common
{
    /// <summary>
    /// One channel mapped to a temperature-chamber floor or another external device.
    /// </summary>
    public class TempBoxMapItem
    {
        public DevType.type DevType { get; set; }

        public int DevID { get; set; }

        /// <summary>
        /// Unit (XWJ) of the channel; 0 on Plus devices.
        /// </summary>
        public int UnitID { get; set; }

        /// <summary>
        /// Main channel, 1-based.
        /// </summary>
        public int ChlID { get; set; }

        /// <summary>
        /// Temperature chamber (thermostat) number.
        /// </summary>
        public int ThermostatID { get; set; }

        /// <summary>
        /// Floor of the chamber; for other external devices, the device's ID.
        /// </summary>
        public int FloorID { get; set; }

        public OtherDev.type OtherDevType { get; set; }

        /// <summary>
        /// Identifies one box: the kind, the chamber and the floor.
        /// </summary>
        public string Key
        {
            get { return string.Format("{0}-{1}-{2}", (int)OtherDevType, ThermostatID, FloorID); }
        }

        /// <summary>
        /// "DevType-DevID-Unit-Chl:Thermostat-Floor".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}-{1}-{2}-{3}:{4}-{5}", DevType, DevID, UnitID, ChlID, ThermostatID, FloorID);
        }
    }
}
