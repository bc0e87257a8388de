/*
 * Packs a 128-bit Guid into a BitArray so that small unsigned integers can be read from and
 * written to fixed runs of bits within it. A Section records where a run starts and how wide it
 * is. Each section is chained with CreateSection, so its offset begins just past the previous
 * section's bits. The int indexer then copies the bits of one section to or from the low bits of a
 * BitVector32.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Collections.Specialized;

namespace Privolix.PowerPoint.ServerCore
{
    class BitVector128
    {
        #region Section Struct

        /// <summary>
        /// Describes one bit run: the width is derived from the highest set bit of maxValue, and
        /// the offset is supplied by the caller.
        /// </summary>
        public struct Section
        {
            private int m_MaxSize;
            private int m_Offset;
            private int m_BitCount;

            public Section(int maxValue, int offset)
            {
                m_MaxSize = maxValue;
                m_Offset = offset;
                // The width is the number of significant bits in maxValue, so 31 gives 5 bits and
                // 7 gives 3 bits.
                m_BitCount = BitVector128.CountBitsSet((uint)maxValue);
            }
            public int BitCount
            {
                get
                {
                    return m_BitCount;
                }
            }

            public int Offset
            {
                get
                {
                    return m_Offset;
                }
            }

            public int MaxSize
            {
                get
                {
                    return m_MaxSize;
                }
            }
        }
        #endregion

        #region Private Constants

        private const int INT_BytesCount = 16;
        private const int INT_BitsInByte = 8;



        #endregion

        private BitArray m_Bits;

        #region Public Methods

        public static Section CreateSection(int maxValue)
        {
            return new Section(maxValue, 0);
        }

        public static Section CreateSection(int maxValue, Section previousSection)
        {
            // Chaining places sections end to end: a first 5-bit section at offset 0 puts the next
            // one at offset 5, then 10, and so on.
            return new Section(maxValue, previousSection.Offset + previousSection.BitCount);
        }


        #endregion

        #region Public Constructors

        /// <summary>
        /// Starts with 128 cleared bits.
        /// </summary>
        public BitVector128()
        {
            m_Bits = new BitArray(128);
        }

        public BitVector128(Guid guid)
        {
            // Guid.ToByteArray yields 16 bytes, and BitArray maps bit i of byte j to index j*8+i,
            // giving 128 bits.
            m_Bits = new BitArray(guid.ToByteArray());
        }

        #endregion

        #region Public Properties

        #region Data

        public Guid Data
        {
            get
            {
                // CopyTo packs the bits back using the same byte/bit ordering the Guid constructor
                // used, so a Guid round-trips unchanged.
                byte[] byteArray = new byte[INT_BytesCount];
                m_Bits.CopyTo(byteArray, 0);
                return new Guid(byteArray);
            }

            set
            {
                m_Bits = new BitArray(value.ToByteArray());
            }
        }

        public override string ToString()
        {
            StringBuilder strBits = new StringBuilder();
            // Prints index 127 first, so the string reads most significant bit to least.
            for (int x = m_Bits.Length - 1; x >= 0; x--)
                strBits.Append(m_Bits[x] ? "1" : "0");
            return strBits.ToString();
        }
        #endregion

        #region BitSetters

        public bool this[int bit]
        {
            get
            {
                return m_Bits[bit];
            }

            set
            {
                m_Bits[bit] = value;
            }
        }

        public int this[Section section]
        {
            get
            {
                BitVector32 vector32 = new BitVector32();

                // Bit Offset+x becomes bit x of the result (mask 2^x), so the section's first bit
                // is the least significant; for example, bits 1,0,1 read as 5.
                for (int x = 0; x < section.BitCount; x++)
                {
                    vector32[(int) Math.Pow(2, x)] = m_Bits[section.Offset + x];
                }
                return vector32.Data;
            }

            set
            {
                // Only the lowest BitCount bits of value are written; any higher bits are dropped.
                BitVector32 vector32 = new BitVector32(value);
                for (int x = 0; x < section.BitCount; x++)
                {
                    m_Bits[section.Offset+x] = vector32[(int) Math.Pow(2, x)];
                }

            }
        }
        #endregion



        #endregion

        #region Private Methods

        private static int CountBitsSet(uint mask)
        {
            int bitCount = 0;

            // Shifts until the mask is empty, counting positions up to the highest set bit, not
            // the number of set bits; 31 and 16 both give 5.
            while (mask != 0)
            {
                bitCount++;
                mask >>= 1;
            }

            return bitCount;
        }
        #endregion
    }
}
