// The stand-in for Microsoft SQL Server (TDS) used by the tests and the README: not the real server.
// Tds holds the pieces of the TDS protocol ([MS-TDS]) the stand-in needs: packets, the tokens of a
// reply (LOGINACK, ENVCHANGE, COLMETADATA, ROW, DONE, ERROR) and the parameter values of an RPC.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Text;

namespace SqlServer
{
    /// <summary>The column types the stand-in sends back.</summary>
    internal enum TdsType { Int, BigInt, SmallInt, TinyInt, Bit, Float, Decimal, DateTime, Guid, NVarChar, VarBinary }

    /// <summary>A result column: its name, type and, for decimal, its scale.</summary>
    internal sealed class TdsColumn
    {
        public string Name;
        public TdsType Type;
        public byte Scale;
    }

    internal static class Tds
    {
        //packet types
        public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, Login7 = 16, PreLogin = 18;

        //DONE status bits
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

        //SQL_Latin1_General_CP1_CI_AS
        private static readonly byte[] m_bytCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private static readonly DateTime m_dtDateTimeBase = new DateTime(1900, 1, 1);

        #region Packets

        /// <summary>
        /// FUNCTION reads one message (one or more packets up to end of message); null when the client has gone.
        /// </summary>
        public static byte[] ReadMessage(Stream sStream, out byte bytType)
        {
            MemoryStream msMessage = new MemoryStream();
            byte[] bytHeader = new byte[8];
            bytType = 0;
            while (true)
            {
                if (!ReadFully(sStream, bytHeader)) return null;
                bytType = bytHeader[0];
                byte[] bytBody = new byte[((bytHeader[2] << 8) | bytHeader[3]) - 8];
                if (!ReadFully(sStream, bytBody)) return null;
                msMessage.Write(bytBody, 0, bytBody.Length);
                // Of the status bits only end of message is read. The others, such as reset
                // connection, are ignored here, unlike SQL Server, which resets the session state
                // when that bit is set.
                if ((bytHeader[1] & 0x01) != 0) return msMessage.ToArray();
            }
        }

        private static bool ReadFully(Stream sStream, byte[] bytBuffer)
        {
            int intRead = 0;
            while (intRead < bytBuffer.Length)
            {
                int intCount = sStream.Read(bytBuffer, intRead, bytBuffer.Length - intRead);
                if (intCount <= 0) return false;
                intRead += intCount;
            }
            return true;
        }

        /// <summary>
        /// FUNCTION sends a reply message in packets of at most intPacketSize bytes.
        /// </summary>
        public static void WriteMessage(Stream sStream, byte[] bytMessage, int intPacketSize)
        {
            int intOffset = 0;
            byte bytPacketID = 1;
            do
            {
                int intCount = Math.Min(intPacketSize - 8, bytMessage.Length - intOffset);
                bool blnLast = intOffset + intCount >= bytMessage.Length;
                int intLength = intCount + 8;
                // The SPID bytes of each header are always 0 in this stub, unlike SQL Server,
                // which puts the session's id there.
                byte[] bytHeader = { Reply, (byte)(blnLast ? 1 : 0), (byte)(intLength >> 8), (byte)intLength, 0, 0, bytPacketID++, 0 };
                sStream.Write(bytHeader, 0, 8);
                sStream.Write(bytMessage, intOffset, intCount);
                intOffset += intCount;
            } while (intOffset < bytMessage.Length);
            sStream.Flush();
        }

        #endregion

        #region Login

        /// <summary>
        /// FUNCTION answers PRELOGIN: version 15.0, encryption not supported, no MARS.
        /// </summary>
        public static byte[] PreLoginReply()
        {
            //option tokens (token, offset, length), terminator, then the data
            byte[] bytData = { 15, 0, 0x07, 0xD0, 0, 0, /*ENCRYPT_NOT_SUP*/ 2, /*INSTOPT*/ 0, /*MARS*/ 0 };
            byte[][] bytOptions = { new byte[] { 0, 6 }, new byte[] { 1, 1 }, new byte[] { 2, 1 }, new byte[] { 4, 1 } };
            MemoryStream msReply = new MemoryStream();
            int intOffset = bytOptions.Length * 5 + 1;
            foreach (byte[] bytOption in bytOptions)
            {
                msReply.Write(new byte[] { bytOption[0], (byte)(intOffset >> 8), (byte)intOffset, 0, bytOption[1] }, 0, 5);
                intOffset += bytOption[1];
            }
            msReply.WriteByte(0xFF);
            msReply.Write(bytData, 0, bytData.Length);
            return msReply.ToArray();
        }

        /// <summary>
        /// FUNCTION answers LOGIN7 (any login is accepted): database, collation, LOGINACK, packet size, DONE.
        /// </summary>
        public static byte[] LoginReply(byte[] bytLogin, out int intPacketSize)
        {
            intPacketSize = BitConverter.ToInt32(bytLogin, 8);
            int intDatabaseOffset = BitConverter.ToUInt16(bytLogin, 68);
            int intDatabaseLength = BitConverter.ToUInt16(bytLogin, 70);
            // The database named in the login is taken as it stands and never checked, unlike SQL
            // Server, which fails the login with an error when the database does not exist.
            string strDatabase = intDatabaseLength > 0 ? Encoding.Unicode.GetString(bytLogin, intDatabaseOffset, intDatabaseLength * 2) : "master";

            BinaryWriter bwReply = new BinaryWriter(new MemoryStream());
            WriteEnvChange(bwReply, 1, BVarChar(strDatabase), BVarChar("master"));
            WriteEnvChange(bwReply, 7, BVarByte(m_bytCollation), BVarByte(new byte[0]));

            byte[] bytProgram = BVarChar("Microsoft SQL Server");
            bwReply.Write((byte)0xAD);
            bwReply.Write((ushort)(1 + 4 + bytProgram.Length + 4));
            bwReply.Write((byte)1);
            bwReply.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            bwReply.Write(bytProgram);
            bwReply.Write(new byte[] { 15, 0, 0x07, 0xD0 });

            WriteEnvChange(bwReply, 4, BVarChar(intPacketSize.ToString()), BVarChar("4096"));
            WriteDone(bwReply, 0xFD, 0, 0, 0);
            return ((MemoryStream)bwReply.BaseStream).ToArray();
        }

        private static void WriteEnvChange(BinaryWriter bwReply, byte bytType, byte[] bytNew, byte[] bytOld)
        {
            bwReply.Write((byte)0xE3);
            bwReply.Write((ushort)(1 + bytNew.Length + bytOld.Length));
            bwReply.Write(bytType);
            bwReply.Write(bytNew);
            bwReply.Write(bytOld);
        }

        private static byte[] BVarChar(string strText)
        {
            byte[] bytText = Encoding.Unicode.GetBytes(strText);
            byte[] bytResult = new byte[bytText.Length + 1];
            bytResult[0] = (byte)strText.Length;
            bytText.CopyTo(bytResult, 1);
            return bytResult;
        }

        private static byte[] BVarByte(byte[] bytData)
        {
            byte[] bytResult = new byte[bytData.Length + 1];
            bytResult[0] = (byte)bytData.Length;
            bytData.CopyTo(bytResult, 1);
            return bytResult;
        }

        #endregion

        #region Reply tokens

        /// <summary>
        /// FUNCTION writes DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).
        /// </summary>
        public static void WriteDone(BinaryWriter bwReply, byte bytToken, ushort intStatus, ushort intCommand, long lngCount)
        {
            bwReply.Write(bytToken);
            bwReply.Write(intStatus);
            bwReply.Write(intCommand);
            bwReply.Write(lngCount);
        }

        /// <summary>
        /// FUNCTION writes an ERROR token (class 16), which the client throws as SqlException.
        /// </summary>
        public static void WriteError(BinaryWriter bwReply, int intNumber, string strMessage)
        {
            byte[] bytMessage = Encoding.Unicode.GetBytes(strMessage);
            byte[] bytServer = BVarChar("SqlServerStandIn");
            bwReply.Write((byte)0xAA);
            bwReply.Write((ushort)(4 + 1 + 1 + 2 + bytMessage.Length + bytServer.Length + 1 + 4));
            bwReply.Write(intNumber);
            // State is always 1, class always 16 and line number always 1, and the procedure name
            // is empty, unlike SQL Server, which sends each error's own severity, state, procedure
            // and line.
            bwReply.Write((byte)1);
            bwReply.Write((byte)16);
            bwReply.Write((ushort)strMessage.Length);
            bwReply.Write(bytMessage);
            bwReply.Write(bytServer);
            bwReply.Write((byte)0);
            bwReply.Write(1);
        }

        /// <summary>
        /// FUNCTION writes COLMETADATA and a ROW token per row; the values are already of the columns' .NET types.
        /// </summary>
        public static void WriteRows(BinaryWriter bwReply, List<TdsColumn> lstColumns, List<object[]> lstRows)
        {
            bwReply.Write((byte)0x81);
            bwReply.Write((ushort)lstColumns.Count);
            foreach (TdsColumn tcColumn in lstColumns)
            {
                bwReply.Write(0);            //user type
                // Every column is declared nullable in this stub, unlike SQL Server, which clears
                // this flag for NOT NULL columns.
                bwReply.Write((ushort)1);    //flags: nullable
                switch (tcColumn.Type)
                {
                    case TdsType.Int: bwReply.Write(new byte[] { 0x26, 4 }); break;
                    case TdsType.BigInt: bwReply.Write(new byte[] { 0x26, 8 }); break;
                    case TdsType.SmallInt: bwReply.Write(new byte[] { 0x26, 2 }); break;
                    case TdsType.TinyInt: bwReply.Write(new byte[] { 0x26, 1 }); break;
                    case TdsType.Bit: bwReply.Write(new byte[] { 0x68, 1 }); break;
                    case TdsType.Float: bwReply.Write(new byte[] { 0x6D, 8 }); break;
                    // Decimal columns always carry precision 38, whatever the source column's
                    // precision, unlike SQL Server, which sends the declared precision.
                    case TdsType.Decimal: bwReply.Write(new byte[] { 0x6A, 17, 38, tcColumn.Scale }); break;
                    case TdsType.DateTime: bwReply.Write(new byte[] { 0x6F, 8 }); break;
                    case TdsType.Guid: bwReply.Write(new byte[] { 0x24, 16 }); break;
                    // NVarChar and VarBinary columns always go as max types (length 0xFFFF, values
                    // as PLP), unlike SQL Server, which sends the declared length for columns
                    // shorter than max.
                    case TdsType.NVarChar: bwReply.Write(new byte[] { 0xE7, 0xFF, 0xFF }); bwReply.Write(m_bytCollation); break;
                    case TdsType.VarBinary: bwReply.Write(new byte[] { 0xA5, 0xFF, 0xFF }); break;
                }
                bwReply.Write(BVarChar(tcColumn.Name));
            }

            foreach (object[] objRow in lstRows)
            {
                bwReply.Write((byte)0xD1);
                for (int intColumn = 0; intColumn < lstColumns.Count; intColumn++)
                {
                    WriteValue(bwReply, lstColumns[intColumn], objRow[intColumn]);
                }
            }
        }

        private static void WriteValue(BinaryWriter bwReply, TdsColumn tcColumn, object objValue)
        {
            bool blnNull = objValue == null || objValue == DBNull.Value;
            if (tcColumn.Type == TdsType.NVarChar || tcColumn.Type == TdsType.VarBinary)
            {
                //PLP: total length, one chunk, terminator
                if (blnNull)
                {
                    bwReply.Write(ulong.MaxValue);
                    return;
                }
                byte[] bytData = objValue as byte[] ?? Encoding.Unicode.GetBytes((string)objValue);
                bwReply.Write((long)bytData.Length);
                if (bytData.Length > 0)
                {
                    bwReply.Write(bytData.Length);
                    bwReply.Write(bytData);
                }
                bwReply.Write(0);
                return;
            }
            if (blnNull)
            {
                bwReply.Write((byte)0);
                return;
            }
            switch (tcColumn.Type)
            {
                case TdsType.Int: bwReply.Write((byte)4); bwReply.Write((int)objValue); break;
                case TdsType.BigInt: bwReply.Write((byte)8); bwReply.Write((long)objValue); break;
                case TdsType.SmallInt: bwReply.Write((byte)2); bwReply.Write((short)objValue); break;
                case TdsType.TinyInt: bwReply.Write((byte)1); bwReply.Write((byte)objValue); break;
                case TdsType.Bit: bwReply.Write((byte)1); bwReply.Write((bool)objValue ? (byte)1 : (byte)0); break;
                case TdsType.Float: bwReply.Write((byte)8); bwReply.Write((double)objValue); break;
                case TdsType.Guid: bwReply.Write((byte)16); bwReply.Write(((Guid)objValue).ToByteArray()); break;
                case TdsType.Decimal:
                    SqlDecimal sdValue = SqlDecimal.ConvertToPrecScale(new SqlDecimal((decimal)objValue), 38, tcColumn.Scale);
                    bwReply.Write((byte)17);
                    bwReply.Write(sdValue.IsPositive ? (byte)1 : (byte)0);
                    foreach (int intPart in sdValue.Data) bwReply.Write(intPart);
                    break;
                case TdsType.DateTime:
                    DateTime dtValue = (DateTime)objValue;
                    int intDays = (dtValue.Date - m_dtDateTimeBase).Days;
                    long lngTicks = (long)Math.Round(dtValue.TimeOfDay.TotalMilliseconds * 0.3);
                    if (lngTicks >= 300L * 86400)
                    {
                        intDays++;
                        lngTicks = 0;
                    }
                    bwReply.Write((byte)8);
                    bwReply.Write(intDays);
                    bwReply.Write((uint)lngTicks);
                    break;
            }
        }

        #endregion

        #region RPC parameters

        /// <summary>
        /// FUNCTION reads an RPC request for sp_executesql: the statement and the named parameter values.
        /// </summary>
        public static string ReadExecuteSql(byte[] bytRequest, Dictionary<string, object> dicParameters)
        {
            BinaryReader brRequest = new BinaryReader(new MemoryStream(bytRequest));
            // The transaction descriptor in ALL_HEADERS is read past and never used, unlike SQL
            // Server, which ties the request to the transaction it names.
            brRequest.ReadBytes(BitConverter.ToInt32(bytRequest, 0));   //ALL_HEADERS
            ushort intNameLength = brRequest.ReadUInt16();
            if (intNameLength == 0xFFFF)
            {
                ushort intProcID = brRequest.ReadUInt16();
                if (intProcID != 10) throw new NotSupportedException("Only sp_executesql is served by the stand-in (procedure id " + intProcID + ").");
            }
            else
            {
                string strName = Encoding.Unicode.GetString(brRequest.ReadBytes(intNameLength * 2));
                if (!strName.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase)) throw new NotSupportedException("Could not find stored procedure '" + strName + "'.");
            }
            brRequest.ReadUInt16();    //option flags

            string strStatement = null;
            int intIndex = 0;
            while (brRequest.BaseStream.Position < brRequest.BaseStream.Length)
            {
                string strName = Encoding.Unicode.GetString(brRequest.ReadBytes(brRequest.ReadByte() * 2));
                // The status flags, which mark output parameters, are dropped here, unlike SQL
                // Server, which sends back the value of each output parameter.
                brRequest.ReadByte();  //status flags
                object objValue = ReadValue(brRequest);
                //the first two are the statement and the parameter declarations
                if (intIndex == 0) strStatement = (string)objValue;
                else if (intIndex > 1) dicParameters[strName] = objValue;
                intIndex++;
            }
            return strStatement;
        }

        private static object ReadValue(BinaryReader brRequest)
        {
            byte bytType = brRequest.ReadByte();
            switch (bytType)
            {
                case 0x26: //INTN
                case 0x68: //BITN
                case 0x6D: //FLTN
                case 0x6F: //DATETIMN
                case 0x24: //GUID
                {
                    brRequest.ReadByte();
                    byte[] bytData = brRequest.ReadBytes(brRequest.ReadByte());
                    switch (bytData.Length)
                    {
                        case 0: return DBNull.Value;
                        case 1: return bytType == 0x68 ? bytData[0] != 0 : (object)bytData[0];
                        case 2: return BitConverter.ToInt16(bytData, 0);
                        case 4: return bytType == 0x6D ? BitConverter.ToSingle(bytData, 0) : (object)BitConverter.ToInt32(bytData, 0);
                        case 16: return new Guid(bytData);
                        default:
                            if (bytType == 0x6D) return BitConverter.ToDouble(bytData, 0);
                            if (bytType == 0x26) return BitConverter.ToInt64(bytData, 0);
                            return m_dtDateTimeBase.AddDays(BitConverter.ToInt32(bytData, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(bytData, 4) / 0.3));
                    }
                }
                case 0x6A: //DECIMALN
                case 0x6C: //NUMERICN
                {
                    brRequest.ReadBytes(2);    //length, precision
                    byte bytScale = brRequest.ReadByte();
                    int intLength = brRequest.ReadByte();
                    if (intLength == 0) return DBNull.Value;
                    bool blnPositive = brRequest.ReadByte() == 1;
                    int[] intParts = new int[4];
                    for (int intPart = 0; intPart < (intLength - 1) / 4; intPart++) intParts[intPart] = brRequest.ReadInt32();
                    return new SqlDecimal(38, bytScale, blnPositive, intParts).Value;
                }
                case 0x28: //DATEN
                {
                    int intLength = brRequest.ReadByte();
                    return intLength == 0 ? DBNull.Value : (object)DateTime.MinValue.AddDays(ReadInt24(brRequest));
                }
                case 0x2A: //DATETIME2N
                {
                    byte bytScale = brRequest.ReadByte();
                    int intLength = brRequest.ReadByte();
                    if (intLength == 0) return DBNull.Value;
                    byte[] bytTime = new byte[8];
                    brRequest.ReadBytes(intLength - 3).CopyTo(bytTime, 0);
                    long lngTime = BitConverter.ToInt64(bytTime, 0);
                    for (int intScale = bytScale; intScale < 7; intScale++) lngTime *= 10;
                    return DateTime.MinValue.AddDays(ReadInt24(brRequest)).AddTicks(lngTime);
                }
                case 0xE7: //NVARCHAR
                case 0xEF: //NCHAR
                case 0xA7: //VARCHAR
                case 0xAF: //CHAR
                case 0xA5: //VARBINARY
                case 0xAD: //BINARY
                {
                    ushort intMaxLength = brRequest.ReadUInt16();
                    if (bytType != 0xA5 && bytType != 0xAD) brRequest.ReadBytes(5);    //collation
                    byte[] bytData;
                    if (intMaxLength == 0xFFFF)
                    {
                        bytData = ReadPlp(brRequest);
                    }
                    else
                    {
                        ushort intLength = brRequest.ReadUInt16();
                        bytData = intLength == 0xFFFF ? null : brRequest.ReadBytes(intLength);
                    }
                    return Decode(bytType, bytData);
                }
                case 0x63: //NTEXT
                case 0x23: //TEXT
                case 0x22: //IMAGE
                {
                    brRequest.ReadInt32();
                    if (bytType != 0x22) brRequest.ReadBytes(5);
                    int intLength = brRequest.ReadInt32();
                    return Decode(bytType, intLength == -1 ? null : brRequest.ReadBytes(intLength));
                }
                default:
                    throw new NotSupportedException("Parameter type 0x" + bytType.ToString("X2") + " is not served by the stand-in.");
            }
        }

        private static int ReadInt24(BinaryReader brRequest)
        {
            byte[] bytDays = brRequest.ReadBytes(3);
            return bytDays[0] | (bytDays[1] << 8) | (bytDays[2] << 16);
        }

        private static byte[] ReadPlp(BinaryReader brRequest)
        {
            if (brRequest.ReadUInt64() == ulong.MaxValue) return null;
            MemoryStream msData = new MemoryStream();
            for (int intChunk = brRequest.ReadInt32(); intChunk > 0; intChunk = brRequest.ReadInt32())
            {
                msData.Write(brRequest.ReadBytes(intChunk), 0, intChunk);
            }
            return msData.ToArray();
        }

        private static object Decode(byte bytType, byte[] bytData)
        {
            if (bytData == null) return DBNull.Value;
            switch (bytType)
            {
                case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(bytData);
                // VARCHAR, CHAR and TEXT are decoded as Latin-1 whatever collation came with them,
                // unlike SQL Server, which uses the code page of the collation.
                case 0xA7: case 0xAF: case 0x23: return Encoding.Latin1.GetString(bytData);
                default: return bytData;
            }
        }

        #endregion
    }
}
