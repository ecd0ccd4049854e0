namespace Common
{
    /// <summary>
    /// One signal of a DBC.
    /// </summary>
    public class DbcSignal
    {
        /// <summary>
        /// The step reads the signal.
        /// </summary>
        public bool IsRead { get; set; }

        /// <summary>
        /// Custom variable the signal's value lands in (see
        /// <see cref="Step.CalcDbcSmbusCustomVar"/>); 0 for none.
        /// </summary>
        public int CustomVarID { get; set; }

        /// <summary>
        /// A copy.
        /// </summary>
        public DbcSignal Clone()
        {
            return (DbcSignal)MemberwiseClone();
        }
    }
}
