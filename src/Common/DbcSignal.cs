namespace Common
{
    public class DbcSignal
    {
        public bool IsRead { get; set; }

        /// <summary>
        /// Custom variable the signal's value lands in (see
        /// <see cref="Step.CalcDbcSmbusCustomVar"/>); 0 for none.
        /// </summary>
        public int CustomVarID { get; set; }

        public DbcSignal Clone()
        {
            return (DbcSignal)MemberwiseClone();
        }
    }
}
