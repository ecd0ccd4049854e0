namespace Common.Cail.Calculate
{
    /// <summary>
    /// The K/B tables of an old-stack box: one coefficient set per channel (1-based), range and
    /// segment for each of charge voltage (CV), charge current (CC), discharge voltage (DV) and
    /// discharge current (DC). Reading a segment that holds nothing yet gives an empty set that
    /// stays in the table.
    /// </summary>
    public static class BoxKBCalc
    {
        public static KBValue GetChlCVKBVal(CailBox box, int chl, int range, int seg)
        {
            return box.CVTable.Get(chl, range, seg);
        }

        public static KBValue GetChlCCKBVal(CailBox box, int chl, int range, int seg)
        {
            return box.CCTable.Get(chl, range, seg);
        }

        public static KBValue GetChlDVKBVal(CailBox box, int chl, int range, int seg)
        {
            return box.DVTable.Get(chl, range, seg);
        }

        public static KBValue GetChlDCKBVal(CailBox box, int chl, int range, int seg)
        {
            return box.DCTable.Get(chl, range, seg);
        }

        public static void SetChlCVKBVal(CailBox box, int chl, int range, int seg, KBValue kb)
        {
            box.CVTable.Set(chl, range, seg, kb);
        }

        public static void SetChlCCKBVal(CailBox box, int chl, int range, int seg, KBValue kb)
        {
            box.CCTable.Set(chl, range, seg, kb);
        }

        public static void SetChlDVKBVal(CailBox box, int chl, int range, int seg, KBValue kb)
        {
            box.DVTable.Set(chl, range, seg, kb);
        }

        public static void SetChlDCKBVal(CailBox box, int chl, int range, int seg, KBValue kb)
        {
            box.DCTable.Set(chl, range, seg, kb);
        }

        /// <summary>
        /// Sets how many voltage segments a channel has in a range: the charge- and
        /// discharge-voltage tables get that many segments.
        /// </summary>
        public static void SetChlVoltSeg(CailBox box, int chl, int range, int segCount)
        {
            box.CVTable.SetCount(chl, range, segCount);
            box.DVTable.SetCount(chl, range, segCount);
        }

        /// <summary>
        /// Sets how many current segments a channel has in a range: the charge- and
        /// discharge-current tables get that many segments.
        /// </summary>
        public static void SetChlCurrSeg(CailBox box, int chl, int range, int segCount)
        {
            box.CCTable.SetCount(chl, range, segCount);
            box.DCTable.SetCount(chl, range, segCount);
        }
    }
}
