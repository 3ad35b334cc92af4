/*
 * Names the value kinds a dumper handles, each numbered with a distinct power of two.
 */
namespace Common.Dumper
{
    public enum DumperDataType
    {
        Byte = 1,
        Int16 = 2,
        Int32 = 4,
        Int64 = 8,
        DateTime = 16,
        String = 32,
        ByteArray = 64,
        Decimal = 128,
        Boolean = 256,
        Double = 512,
        BitArray = 1024
    }
}
