/*
 * Derives card-specific keys from a card UID and encrypts or decrypts byte buffers with Rijndael.
 * The byte-array overload diversifies two keys through PcDesfire and joins them, while the UInt32
 * overload hashes the key, UID and two zero bytes with MD5. Encode and Decode share GetAlgorithm
 * for key and IV setup and InMemoryCrypt for the stream work, and log then rethrow any failure.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using daldelor.Logging;
using System.Linq;

namespace Paycard
{
	internal class PcNTAG
	{
		private const string CN = "PcNTAG";
		internal static byte[] CreateIndividualKey(byte[] key1,byte[] key2,byte[] uid)
		{	
			key1 = PcDesfire.CreateIndividualDesfireKey(key1,uid);
			key2 = PcDesfire.CreateIndividualDesfireKey(key2,uid);
			byte[] key = new byte[key1.Length+key2.Length];
			Array.Copy(key1,0,key,0,key1.Length);
			Array.Copy(key2,0,key,key1.Length,key2.Length);
			return key;
		}
		internal static UInt32 CreateIndividualKey(UInt32 ntagkey, byte[] uid)
		{
			byte[] dest = BitConverter.GetBytes(ntagkey);
			// Holds the 4 key bytes, the UID and two trailing zero bytes; a 7-byte UID gives 13
			// bytes.
			byte[] source = new byte[dest.Length + uid.Length + 2];
			Array.Copy(dest, 0, source, 0, dest.Length);
			Array.Copy(uid, 0, source, dest.Length, uid.Length);
			Array.Copy(new byte[] { 0x00, 0x00 }, 0, source, source.Length - 2, 2);
			MD5 md5 = MD5.Create();
			byte[] hash = md5.ComputeHash(source);
			md5.Clear();
			// After reversal the first four bytes read are the last four hash bytes in reverse
			// order, converted with the machine's byte order.
			Array.Reverse(hash);
			return BitConverter.ToUInt32(hash, 0);
		}
		private static RijndaelManaged GetAlgorithm(byte[] key)
		{
			var algorithm = new RijndaelManaged();
			// The default Rijndael block size is 128 bits, giving 16 bytes.
			int blocklen = algorithm.BlockSize/8;
			// The key must be 16, 24 or 32 bytes or this setter throws.
			algorithm.Key=key;
			//iv=modification of key
			byte[] iv = (key.Clone() as byte[]);
			// The IV is the key cut to the block length, or zero-padded if shorter; a 32-byte key
			// yields its first 16 bytes.
			Array.Resize<byte>(ref iv,blocklen);
			algorithm.IV = iv;
			return algorithm;
		}
		private static byte[] InMemoryCrypt(byte[] data,ICryptoTransform t)
		{
			var output = new MemoryStream();
			// Disposing the CryptoStream writes the final padded block; ToArray still works on the
			// closed MemoryStream.
			using (var cryptoStream = new CryptoStream(output, t, CryptoStreamMode.Write))
			{
				cryptoStream.Write(data,0,data.Length);
			}
			return output.ToArray();
		}
		internal static byte[] Encode(byte[] key,byte[] source)
		{
			try
			{
				var algorithm = GetAlgorithm(key);
				using (var t = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV))
				{
					return InMemoryCrypt(source, t);
				}
			}
			catch (Exception ex)
			{
				// Only lengths and the message are logged; PaycardGlobals.Logger must be assigned
				// before any failure reaches this point.
				PaycardGlobals.Logger.Write(LogLevel.Exception, string.Format("key.length = {0} source = {1} exception = {2}", key.Length, source.Length, ex.Message), "Encode()==Verschlüsseln");
				throw;
			}
		}
		internal static byte[] Decode(byte[] key,byte[] source)
		{
			try
			{
				var algorithm = GetAlgorithm(key);
				using (var t = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV))
				{
					return InMemoryCrypt(source, t);
				}
			}
			catch (Exception ex)
			{
				PaycardGlobals.Logger.Write(LogLevel.Exception, string.Format("key.length = {0} source = {1} exception = {2}", key.Length, source.Length, ex.Message), "Decode()==Entschlüsseln");
				throw;
			}
		}
	}
}
