// Stand-in for Crc32C.NET's Crc32CAlgorithm (not served): CRC-32C (Castagnoli), table-driven.
namespace Crc32C
{
    public static class Crc32CAlgorithm
    {
        // Reversed Castagnoli polynomial 0x1EDC6F41.
        private const uint Polynomial = 0x82F63B78;

        private static readonly uint[] Table = BuildTable();

        private static uint[] BuildTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                var crc = i;
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ Polynomial : crc >> 1;
                }
                table[i] = crc;
            }
            return table;
        }

        public static uint Compute(byte[] input)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in input)
            {
                crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
