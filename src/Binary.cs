/*
 * Frames byte packets with a two-byte length prefix and splits or joins receive buffers. ToPCK
 * writes the length as a little-endian ushort before the payload, so a 3-byte payload becomes 5
 * bytes starting 03 00. IsPCK checks that a buffer already holds a whole packet, FromPCK reads its
 * payload, and TrimPCK, TailPCK and MergePCK cut and concatenate buffers.
 */
using UnityEngine;
using System.IO;

public static class Binary
{
	public static byte[] ToPCK(byte[] data) {
		
		using (MemoryStream ms = new MemoryStream())
		{
			using (BinaryWriter writer = new BinaryWriter(ms))
			{
				writer.Write((ushort)data.Length);//prefix
				writer.Write(data);
				writer.Flush();

				ms.Position = 0;
				byte[] bytes = new byte[ms.Length];
				ms.Read(bytes, 0, bytes.Length);
				return bytes;
			}
		}
	}
	
	public static bool IsPCK(byte[] data) {
		using (MemoryStream ms = new MemoryStream(data))
		{
			using (BinaryReader reader = new BinaryReader(ms))
			{
				ushort packetLength = reader.ReadUInt16();//prefix
				// The buffer needs at least two bytes, or ReadUInt16 throws; extra trailing bytes
				// still count as a complete packet.
				return (data.Length >= (2 + packetLength));
			}
		}
	}
	
	public static byte[] FromPCK(byte[] data) {
		
		using (MemoryStream ms = new MemoryStream(data))
		{
			using (BinaryReader reader = new BinaryReader(ms))
			{
				ushort packetLength = reader.ReadUInt16();//prefix

				return reader.ReadBytes(packetLength);
			}
		}
	}
	
	public static byte[] TrimPCK(byte[] data, int length) {
		// Returns the same array, not a copy, when no trimming is needed.
		if (data.Length == length)
			return data;
		
		var result = new byte[length];
		System.Buffer.BlockCopy(data, 0, result, 0, length);
		return result;
	}

	public static byte[] TailPCK(byte[] data, int offset) {
		if (offset == data.Length)
			return new byte[0];
		
		var result = new byte[data.Length - offset];
		System.Buffer.BlockCopy(data, offset, result, 0, result.Length);
		return result;
	}
	
	public static byte[] MergePCK(byte[] dataA, byte[] dataB)
	{
		var result = new byte[dataA.Length + dataB.Length];
		System.Buffer.BlockCopy(dataA, 0, result, 0, dataA.Length);
		System.Buffer.BlockCopy(dataB, 0, result, dataA.Length, dataB.Length);
		return result;
	}
}
