using System;
using System.Security.Cryptography;

namespace Paycard
{
	/// <summary>
	/// DESFire helpers of the paycard.
	/// </summary>
	public static class PcDesfire
	{
		/// <summary>
		/// Diversifies a 16-byte master key for one card: MD5 over key ‖ UID, so every card gets
		/// its own 16-byte (2K3DES) key that only the master key and the UID give again.
		/// </summary>
		public static byte[] CreateIndividualDesfireKey(byte[] key, byte[] uid)
		{
			byte[] source = new byte[key.Length + uid.Length];
			Array.Copy(key, 0, source, 0, key.Length);
			Array.Copy(uid, 0, source, key.Length, uid.Length);
			return MD5.HashData(source);
		}
	}
}
