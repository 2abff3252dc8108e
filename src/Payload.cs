/*
 * Zips a directory into an archive in one call and adds stateless extension methods for reading
 * raw byte buffers. The caller must keep offsets and lengths inside the buffer; out-of-range
 * indexes raise the runtime's own exceptions.
 */
using System;
using System.Text;
using Ionic.Zip;
using System.IO.Compression;
using System.Collections;

namespace odct
{
    public class Payload
    {
        /// <summary>
        /// Adds the directory contents at the root of the archive and overwrites targetPath.
        /// </summary>
        public static void Zip(string sourcePath, string targetPath)
        {
            using (ZipFile zip = new ZipFile())
            {
                zip.AddDirectory(sourcePath);
                zip.Save(targetPath);
            }
        }
    }
    public static class ExtensionMethods
    {
        public static byte[] getSubArray(this byte[] inputArray,int start,int length)
        {
            byte[] temp=new byte[length];
            Array.Copy(inputArray,start,temp,0,length);
            return temp;
        }

        public static byte getByte(this byte[] inputArray, int start)
        {
            return inputArray[start];
        }

        public static bool getBit(this byte inputByte,int bitPosition)
        {
            // BitArray numbers bits from the least significant, so getBit(0x04, 2) is true; a
            // position outside 0..7 throws ArgumentOutOfRangeException.
            BitArray bits = new BitArray(new byte[]{inputByte});
            return bits[bitPosition];
        }

        public static bool getBit(this long inputLong, int bitPosition)
        {
            // Byte order follows BitConverter.IsLittleEndian; on a little-endian machine position
            // 0 is the lowest bit of the long and position 63 the sign bit.
            byte[] bytes = BitConverter.GetBytes(inputLong);
            BitArray bits = new BitArray(bytes);
            return bits[bitPosition];
        }

        public static UInt64 getBytesAsUInt64(this byte[] buffer, int start, int length)
        {
            byte[] tempArr= new byte[8];
            for (int i = 0; i < 8-1; i++)
            {
                tempArr[i] = 0;
            }
            // length must stay within 0..8 or tempArr[i] throws. On a little-endian machine the
            // bytes 1, 2 with length 2 give 1 + 2*256 = 513.
            for (int i = 0; i < length; i++)
            {
                tempArr[i] = buffer[start + i];
            }
            return BitConverter.ToUInt64(tempArr, 0);
        }


        /// <summary>
        /// On success, position is the index of the last matched byte, so {1,2,3} searched for
        /// {2,3} gives 2; on failure it equals buffer.Length. If buffer is non-empty, sequence must
        /// hold at least one byte.
        /// </summary>
        public static bool Contains(this byte[] buffer, ref byte[] sequence, out int position)
        {
            int i = 0;
            position = 0;
            while (position < buffer.Length)
            {
                byte b = buffer[position];
                if (b == sequence[i])
                {
                    if (i == sequence.Length - 1) { return true; }
                    i++;
                }
                /* We didn't get through the whole magic, so we need to reset */
                else if (i != 0)
                {
                    /* We reset the position to point to the magic */
                    position = position - i;
                    i = 0;
                }
                position++;
            }

            return false;
        }
    }
}
