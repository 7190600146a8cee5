/*
 * Abstract contract for session ciphers: key and block sizes, the key, a settable IV, chunk
 * settings, and encrypt and decrypt over an offset and length within a byte array.
 */
namespace TelraNo.Trip.Obsaria.Comms {
	abstract internal class SessionCrypt {

		abstract internal int KeySize { get; }

		abstract internal int BlockSize { get; }

		abstract internal byte[] Key { get; }

		abstract internal byte[] IV { get; set; }

		abstract internal int ChunkCount { get; set; }

		abstract internal int ChunkSize { get; set; }

		abstract internal byte[] Encrypt(byte[] data, int offset, int inLength);

		abstract internal byte[] Decrypt(byte[] data, int offset, int inLength);
	}
}
