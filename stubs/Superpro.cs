// A stand-in for the protection key library: it answers from a keys file instead of the keys and
// key servers that the real library talks to. The file is named by the environment variable
// SPRO_KEYS and read on every call; one key a line, name=value pairs split by spaces, lines
// starting with # skipped, a missing value taken as 0:
//     server=keyhost1 devid=1A2B serial=12ABCD caps=3 limit=10 inuse=2 timedout=1 highest=4
//     wcount=15 owcount=3 form=2 soft=1 start=2026-03-05 end=2027-03-05
// devid and serial are hex, dates yyyy-mm-dd, the rest decimal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Sproeval
{
	public class Superpro
	{
		public const int NSPRO_RET_ON_FIRST = 1;
		public const int NSPRO_GET_ALL_SERVERS = 2;
		public const int NSPRO_RET_ON_FIRST_AVAILABLE = 4;

		// The stand-in's own return codes.
		public const ushort SP_INVALID_FLAG = 2;
		public const ushort SP_UNIT_NOT_FOUND = 3;

		private const int SERVER_NAME_SIZE = 32;

		/// <summary>
		/// One server record: the name in ASCII padded with zeros to 32 bytes, then the free
		/// licences in 2 bytes, low byte first.
		/// </summary>
		public class NSPRO_SERVER_INFO
		{
			public ushort numLicAvail;
			public byte[] serverAddress;

			public void GetServerInfo(byte[] buffer, int offset)
			{
				int length = Array.IndexOf(buffer, (byte)0, offset, SERVER_NAME_SIZE) - offset;
				if(length < 0)
				{
					length = SERVER_NAME_SIZE;
				}
				serverAddress = new byte[length];
				Array.Copy(buffer, offset, serverAddress, 0, length);
				numLicAvail = (ushort)(buffer[offset + SERVER_NAME_SIZE] | buffer[offset + SERVER_NAME_SIZE + 1] << 8);
			}
		}

		public struct KeyDate
		{
			public ushort year;
			public byte month;
			public byte day;
		}

		public struct KeyMonitorInfo
		{
			public ushort devId;
			public int serialNum;
			public uint capabilities;
			public ushort hardLimit;
			public ushort inUse;
			public ushort numTimeOut;
			public ushort highestUse;
			public ushort writePasswordCounter;
			public ushort overwritePasswordCounter;
			public ushort formFactor;
			public ushort softKeyType;
			public KeyDate startDate;
			public KeyDate endDate;
		}

		/// <summary>
		/// One key's record, written by RNBOsproGetKeyInfoEx and read by GetKeyInfo in the field
		/// order of KeyMonitorInfo.
		/// </summary>
		public class NSPRO_MONITOR_INFO_EX
		{
			public ushort size = 34;
			public KeyMonitorInfo sproKeyMonitorInfo;

			public void GetKeyInfo(byte[] buffer)
			{
				BinaryReader reader = new BinaryReader(new MemoryStream(buffer));
				sproKeyMonitorInfo.devId = reader.ReadUInt16();
				sproKeyMonitorInfo.serialNum = reader.ReadInt32();
				sproKeyMonitorInfo.capabilities = reader.ReadUInt32();
				sproKeyMonitorInfo.hardLimit = reader.ReadUInt16();
				sproKeyMonitorInfo.inUse = reader.ReadUInt16();
				sproKeyMonitorInfo.numTimeOut = reader.ReadUInt16();
				sproKeyMonitorInfo.highestUse = reader.ReadUInt16();
				sproKeyMonitorInfo.writePasswordCounter = reader.ReadUInt16();
				sproKeyMonitorInfo.overwritePasswordCounter = reader.ReadUInt16();
				sproKeyMonitorInfo.formFactor = reader.ReadUInt16();
				sproKeyMonitorInfo.softKeyType = reader.ReadUInt16();
				sproKeyMonitorInfo.startDate = ReadDate(reader);
				sproKeyMonitorInfo.endDate = ReadDate(reader);
			}

			private static KeyDate ReadDate(BinaryReader reader)
			{
				KeyDate date;
				date.year = reader.ReadUInt16();
				date.month = reader.ReadByte();
				date.day = reader.ReadByte();
				return date;
			}
		}

		/// <summary>
		/// Lists the servers that hold a key of devId (FFFF: any), each with its free licences,
		/// into buffer, and sets count to the number of records written.
		/// </summary>
		public ushort RNBOsproEnumServer(int flag, ushort devId, byte[] buffer, ref ushort count)
		{
			List<string> names = new List<string>();
			List<int> free = new List<int>();
			foreach(Dictionary<string, string> key in Keys(devId))
			{
				string server = Value(key, "server");
				int i = names.IndexOf(server);
				if(i < 0)
				{
					i = names.Count;
					names.Add(server);
					free.Add(0);
				}
				free[i] += Number(key, "limit", 10) - Number(key, "inuse", 10);
			}

			if(flag != NSPRO_RET_ON_FIRST && flag != NSPRO_GET_ALL_SERVERS && flag != NSPRO_RET_ON_FIRST_AVAILABLE)
			{
				return SP_INVALID_FLAG;
			}
			List<int> found = new List<int>();
			for(int i = 0; i < names.Count && found.Count < (flag == NSPRO_GET_ALL_SERVERS ? count : 1); i++)
			{
				if(flag != NSPRO_RET_ON_FIRST_AVAILABLE || free[i] > 0)
				{
					found.Add(i);
				}
			}
			if(found.Count == 0)
			{
				return SP_UNIT_NOT_FOUND;
			}

			for(int j = 0; j < found.Count; j++)
			{
				int offset = j * (SERVER_NAME_SIZE + 2);
				Array.Clear(buffer, offset, SERVER_NAME_SIZE + 2);
				Encoding.ASCII.GetBytes(names[found[j]]).CopyTo(buffer, offset);
				buffer[offset + SERVER_NAME_SIZE] = (byte)free[found[j]];
				buffer[offset + SERVER_NAME_SIZE + 1] = (byte)(free[found[j]] >> 8);
			}
			count = (ushort)found.Count;
			return 0;
		}

		/// <summary>
		/// Writes the record of key number keyIndex (from 1) of devId (FFFF: any) into buffer.
		/// The sub-licence address and the buffer length are taken and not used.
		/// </summary>
		public ushort RNBOsproGetKeyInfoEx(ushort devId, uint keyIndex, ushort subLicense, byte[] buffer, ushort length)
		{
			List<Dictionary<string, string>> keys = Keys(devId);
			if(keyIndex < 1 || keyIndex > keys.Count)
			{
				return SP_UNIT_NOT_FOUND;
			}
			Dictionary<string, string> key = keys[(int)keyIndex - 1];
			BinaryWriter writer = new BinaryWriter(new MemoryStream(buffer));
			writer.Write((ushort)Number(key, "devid", 16));
			writer.Write(Number(key, "serial", 16));
			writer.Write((uint)Number(key, "caps", 10));
			foreach(string name in new string[] { "limit", "inuse", "timedout", "highest", "wcount", "owcount", "form", "soft" })
			{
				writer.Write((ushort)Number(key, name, 10));
			}
			foreach(string name in new string[] { "start", "end" })
			{
				string[] date = Value(key, name).Split('-');
				writer.Write(Convert.ToUInt16(date[0]));
				writer.Write(date.Length > 2 ? Convert.ToByte(date[1]) : (byte)0);
				writer.Write(date.Length > 2 ? Convert.ToByte(date[2]) : (byte)0);
			}
			writer.Flush();
			return 0;
		}

		/// <summary>
		/// The keys of devId (FFFF: every key) in the keys file, in file order.
		/// </summary>
		private static List<Dictionary<string, string>> Keys(ushort devId)
		{
			List<Dictionary<string, string>> keys = new List<Dictionary<string, string>>();
			string path = Environment.GetEnvironmentVariable("SPRO_KEYS");
			if(path == null || !File.Exists(path))
			{
				return keys;
			}
			foreach(string line in File.ReadAllLines(path))
			{
				if(line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				{
					continue;
				}
				Dictionary<string, string> key = new Dictionary<string, string>();
				foreach(string pair in line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] nameValue = pair.Split(new char[] { '=' }, 2);
					key[nameValue[0]] = nameValue.Length > 1 ? nameValue[1] : "";
				}
				if(devId == 0xFFFF || Number(key, "devid", 16) == devId)
				{
					keys.Add(key);
				}
			}
			return keys;
		}

		private static string Value(Dictionary<string, string> key, string name)
		{
			string value;
			return key.TryGetValue(name, out value) && value.Length > 0 ? value : "0";
		}

		private static int Number(Dictionary<string, string> key, string name, int fromBase)
		{
			return Convert.ToInt32(Value(key, name), fromBase);
		}
	}
}
