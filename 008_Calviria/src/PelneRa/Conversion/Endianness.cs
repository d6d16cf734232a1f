namespace PelneRa.Conversion
{
    public enum Endianness
    {
        /// <summary>
        /// LittleEndian is 0, the default for an unset value.
        /// </summary>
        LittleEndian,
        BigEndian
    }
}
