namespace TelraNo.Trip.Obsaria.Data
{
    using System;
    using System.Text;
    using System.IO;
    using System.Net.Sockets;
    using System.Diagnostics;


    /// <summary>
    /// Encapsulates a TRIPcof result packet.
    /// </summary>
    internal class TripCofPacket
    {
        /// <summary>
        /// Holds the packet body after the 4-byte length prefix; it starts with the 'I'-tagged type
        /// code, followed by the payload elements for that type.
        /// </summary>
        private byte[] data;
        private int type;
        private string m_strMessage = "";
        private string m_strText = "";
        private string m_strName = "";
        private string m_strValue = "";
        private byte[] m_binary;

        /// <summary>
        /// Packet type codes as they arrive in the first 'I' element of the body; Decode rejects
        /// any value outside OT_ERROR and OT_TEXT through OT_HANDSHAKE.
        /// </summary>
        internal const int OT_ERROR = -1;
        internal const int OT_TEXT = 1;
        internal const int OT_PROPERTY = 2;
        internal const int OT_BINARY = 3;
        internal const int OT_INFO = 4;
        internal const int OT_HANDSHAKE = 5;

        /// <summary>
        /// Create initial buffer.
        /// </summary>
        private TripCofPacket(int size)
        {
            data = new byte[size];
            // Stays OT_ERROR until Decode reads the real type, so a packet that was never decoded
            // reports as an error.
            type = OT_ERROR;
        }

        /// <summary>
        /// Write an integer value to a TRIPcof packet blob.
        /// </summary>
        /// <param name="num">The integer value.</param>
        /// <param name="data">The destination buffer.</param>
        /// <param name="offset">Index in the destination buffer to write the value at. The value will be adjusted to reflect the number
        /// of written bytes.</param>
        internal static void EncodeInt(int num, byte[] data, ref int offset)
        {
            // Little-endian order, low byte first: 0x01020304 is written as 04 03 02 01, matching
            // DecodeInt. The caller must leave at least four bytes free from offset.
            data[offset++] = (byte)num;
            data[offset++] = (byte)(num >> 8);
            data[offset++] = (byte)(num >> 16);
            data[offset++] = (byte)(num >> 24);
        }

        /// <summary>
        /// Create a Handskake response packet.
        /// </summary>
        /// <returns>The packet blob, ready to be sent to TRIPcof.</returns>
        internal static byte[] CreateHandshakeResponse()
        {
            int offset = 0;
            // The length prefix counts only the body that follows it: one tag byte plus a
            // four-byte integer gives 5, so the whole packet is 4 + 5 = 9 bytes.
            int size = 5;
            byte[] handshake_packet = new byte[4 + 1 + 4];

            TripCofPacket.EncodeInt(size, handshake_packet, ref offset);
            handshake_packet[offset++] = (byte)'I';
            // The body is the 'I' tag followed by OT_HANDSHAKE, which has the same value 5 as the
            // length above.
            TripCofPacket.EncodeInt(OT_HANDSHAKE, handshake_packet, ref offset);
            return handshake_packet;
        }

        internal int Type
        {
            get { return type; }
        }

        internal string Message
        {
            get { return m_strMessage; }
        }

        internal string Text
        {
            get { return m_strText; }
        }

        /// <summary>
        /// InfoLabel and PropertyName read the same field, and so do InfoValue and PropertyValue;
        /// which pair makes sense depends on Type.
        /// </summary>
        internal string InfoLabel
        {
            get { return m_strName; }
        }

        internal string InfoValue
        {
            get { return m_strValue; }
        }

        internal string PropertyName
        {
            get { return m_strName; }
        }

        internal string PropertyValue
        {
            get { return m_strValue; }
        }

        internal byte[] BinaryData
        {
            get { return m_binary; }
        }

        /// <summary>
        /// Decode an integer from a TRIPcof result packet.
        /// </summary>
        /// <param name="b">The raw packet data.</param>
        /// <param name="offset">The start of the data that is currently being decoded. The value will be adjusted to reflect the number
        /// of bytes decoded.</param>
        /// <returns>The integer value.</returns>
        private static int DecodeInt(byte[] b, ref int offset)
        {
            // Checks the remaining length first, so a truncated packet raises TdbException instead
            // of IndexOutOfRangeException.
            if (b.Length - offset < 4)
            {
                throw new TdbException("INTERNAL ERROR: Not enough data left in packet to decode an integer.");
            }

            // Each byte is masked to 0..255 before shifting. A top byte of 0x80 or more gives a
            // negative result, which callers must handle.
            return (b[offset++] & 0x0FF) +
                ((b[offset++] & 0x0FF) << 8) +
                ((b[offset++] & 0x0FF) << 16) +
                ((b[offset++] & 0x0FF) << 24);
        }

        /// <summary>
        /// Get an integer value from a TRIPcof result packet.
        /// If the next data element in the packet is not an integer value, the method raises an exception.
        /// </summary>
        /// <param name="b">The raw packet data.</param>
        /// <param name="offset">The start of the data that is currently being decoded. The value will be adjusted to reflect the number
        /// of bytes decoded.</param>
        /// <returns>The integer value.</returns>
        private static int GetInt(byte[] b, ref int offset)
        {
            // Needs five bytes: one type tag and a four-byte value.
            if (b.Length - offset < 5)
            {
                throw new TdbException("INTERNAL ERROR: Not enough data left in packet to decode an integer.");
            }

            char type = (char)b[offset++];
            if (type != 'I')
            {
                throw new TdbException(
                    String.Format("INTERNAL ERROR: Invalid data type code '{0}' - expected 'I' for integer value.", type));
            }

            return DecodeInt(b, ref offset);
        }

        /// <summary>
        /// Get a string value from a TRIPcof result packet.
        /// If the next data element in the packet is not a string value, the method raises an exception.
        /// </summary>
        /// <param name="b">The raw packet data.</param>
        /// <param name="offset">The start of the data that is currently being decoded. The value will be adjusted to reflect the number
        /// of bytes decoded.</param>
        /// <returns>The string value.</returns>
        private static string GetText(byte[] b, ref int offset)
        {
            if (b.Length - offset < 5)
            {
                throw new TdbException("INTERNAL ERROR: Not enough data left in packet to decode a string.");
            }

            char type = (char)b[offset++];
            if (type != 'S')
            {
                throw new TdbException(
                    String.Format("INTERNAL ERROR: Invalid data type code '{0}' - expected 'S' for string value.", type));
            }

            // A negative length from the stream passes the check below. GetString then throws
            // ArgumentOutOfRangeException rather than TdbException.
            int strLen = DecodeInt(b, ref offset);
            if (b.Length - offset < strLen)
            {
                throw new TdbException(
                    String.Format("INTERNAL ERROR: Overlong string in TRIPcof packet. {0} byte(s) expected, {1} byte(s) available.", strLen, b.Length - offset));
            }

            // Trailing NUL terminators are left out of the decoded text but still skipped in
            // offset. Example: a length of 6 holding "abcd\0\0" decodes to "abcd" and advances
            // offset by 6.
            int nulls = 0;
            while (strLen - nulls > 0 && b[offset + strLen - nulls - 1] == 0)
            {
                ++nulls;
            }

            String retVal = System.Text.Encoding.UTF8.GetString(b, offset, strLen - nulls);

            offset += strLen;
            return retVal;
        }

        /// <summary>
        /// Get a binary value from a TRIPcof result packet.
        /// If the next data element in the packet is not a binary value, the method raises an exception.
        /// </summary>
        /// <param name="b">The raw packet data.</param>
        /// <param name="offset">The start of the data that is currently being decoded. The value will be adjusted to reflect the number
        /// of bytes decoded.</param>
        /// <returns>The binary value.</returns>
        private static byte[] GetBinary(byte[] b, ref int offset)
        {
            if (b.Length - offset < 5)
            {
                throw new TdbException("INTERNAL ERROR: Not enough data left in packet to decode binary data.");
            }

            char type = (char)b[offset++];
            if (type != 'B')
            {
                throw new TdbException(
                    String.Format("INTERNAL ERROR: Invalid data type code '{0}' - expected 'B' for binary data.", type));
            }

            // A negative length makes the array allocation throw OverflowException instead of
            // TdbException.
            int binLen = DecodeInt(b, ref offset);
            if (b.Length - offset < binLen)
            {
                throw new TdbException(
                    String.Format("INTERNAL ERROR: Overlong blob in TRIPcof packet. {0} byte(s) expected, {1} byte(s) available.", binLen, b.Length - offset));
            }

            byte[] retVal = new byte[binLen];
            Array.Copy(b, offset, retVal, 0, binLen);

            offset += binLen;
            return retVal;
        }

        /// <summary>
        /// Decode a TRIPcof result packet into its components.
        /// </summary>
        private void Decode()
        {
            int offset = 0;
            // The first element of every body must be the 'I'-tagged type; any other tag throws
            // before the switch.
            this.type = GetInt(data, ref offset);
            switch (type)
            {
                case OT_ERROR:
                    m_strMessage = GetText(data, ref offset);
                    break;

                // Only the fields for the decoded type are set; the others keep their "" defaults,
                // or null for the binary data.
                case OT_TEXT:
                    m_strText = GetText(data, ref offset);
                    break;

                case OT_PROPERTY:
                    m_strName = GetText(data, ref offset);
                    m_strValue = GetText(data, ref offset);
                    break;

                case OT_BINARY:
                    m_binary = GetBinary(data, ref offset);
                    break;

                case OT_INFO:
                    m_strName = GetText(data, ref offset);
                    m_strValue = GetText(data, ref offset);
                    break;
                // A handshake carries nothing after its type code, and any bytes left over after a
                // case are ignored.
                case OT_HANDSHAKE:
                    break;
                default:
                    throw new TdbException(
                        String.Format("INTERNAL ERROR: Invalid packet type {0} from TRIPcof", type));
            }
        }

        /// <summary>
        /// Read from the stream until the requested number of bytes has arrived or the connection ends.
        /// </summary>
        private static int ReadFully(NetworkStream stream, byte[] buf, int count)
        {
            int total = 0;
            while (total < count)
            {
                // NetworkStream.Read may return fewer bytes than requested, and returns 0 when the
                // peer closes the connection. Returns the count read so far, which the caller
                // compares with what it wanted.
                int n = stream.Read(buf, total, count - total);
                if (n <= 0)
                {
                    break;
                }

                total += n;
            }

            return total;
        }

        /// <summary>
        /// Read the next result packet from the TRIPcof client.
        /// </summary>
        internal static TripCofPacket Read(Socket s, Process proc, int timeoutSeconds)
        {
            byte[] buf = new byte[1024];
            TripCofPacket p = null;

            /* Read the initial packet size */
            NetworkStream stream = new NetworkStream(s, false);
            // A Read that times out throws IOException from NetworkStream, not TdbException.
            stream.ReadTimeout = timeoutSeconds * 1000;     // Because Read() wants milliseconds!
            if (ReadFully(stream, buf, 4) != 4)
            {
                throw new TdbException(TdbError.GENERAL_ERROR, "Incomplete package size from TRIPcof. Connection reset.");
            }

            int bufOffset = 0;
            // The prefix gives the body length only, not counting its own four bytes. A length of
            // 0 yields an empty body, which fails in Decode.
            int bufLen = DecodeInt(buf, ref bufOffset);
            if (bufLen < 0)
            {
                throw new TdbException(TdbError.GENERAL_ERROR, "Invalid package size from TRIPcof. Connection reset.");
            }

            p = new TripCofPacket(0);

            /* Read the rest of the packet, growing the buffer as data arrives */
            using (MemoryStream packetData = new MemoryStream())
            {
                int remaining = bufLen;
                while (remaining > 0)
                {
                    // The 1024-byte buffer is reused for each chunk, and the MemoryStream collects
                    // the whole body however large it is.
                    int n = stream.Read(buf, 0, Math.Min(buf.Length, remaining));
                    if (n <= 0)
                    {
                        break;
                    }

                    packetData.Write(buf, 0, n);
                    remaining -= n;
                }

                // A non-zero remainder means the peer closed the connection before sending the
                // full body.
                if (remaining != 0)
                {
                    throw new TdbException(TdbError.GENERAL_ERROR, "Incomplete data packet from TRIPcof. Connection reset.");
                }

                p.data = packetData.ToArray();
            }

            /* Decode the packet to its components */
            p.Decode();
            return p;
        }
    }

}
