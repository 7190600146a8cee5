/*
 * Encrypts byte ranges with AES-256 in CBC mode by splitting the input into chunks of ChunkSize
 * bytes and encrypting each chunk as a separate padded CBC message under one IV. Encrypt picks a
 * fresh IV and writes it in clear, followed by a 4-byte chunk count. For each chunk, EncryptBlock
 * then appends a 4-byte header and the ciphertext. Decrypt runs one decryptor over the given range
 * with the current Key and IV.
 */
namespace TelraNo.Trip.Obsaria.Comms {
	using System;
	using System.Security.Cryptography;
	using System.IO;

	internal class AesCrypt : SessionCrypt {
		/// <summary>
		/// Default chunk size; EncryptBlock rejects any chunk longer than AES_MAX_CHUNK_SIZE with
		/// an internal error.
		/// </summary>
		private static readonly int AES_CHUNK_SIZE = 8192;
		private static readonly int AES_MAX_CHUNK_SIZE = 32736;

		Aes aes;
		RNGCryptoServiceProvider rnd;
		private int m_chunkCount;
		private int m_chunkSize = AES_CHUNK_SIZE;

		/// <summary>
		/// Creates a random 256-bit key and a random IV.
		/// </summary>
		internal AesCrypt() {
			aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.BlockSize = 128;
			aes.KeySize = 256;
			aes.GenerateIV();
			aes.GenerateKey();
		}

		/// <summary>
		/// Uses the given key; the Aes Key setter accepts only valid AES key lengths, and KeySize
		/// then follows the key length.
		/// </summary>
		internal AesCrypt(byte[] key) {
			aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.BlockSize = 128;
			aes.KeySize = 256;
			aes.GenerateIV();
			aes.Key = key;
		}

		internal override int KeySize { get { return aes.KeySize; } }

		internal override int BlockSize { get { return aes.BlockSize; } }

		internal override byte[] Key { get { return aes.Key; } }

		internal override byte[] IV {
			get { return aes.IV; }
			// A null or empty value regenerates a random IV; any other value is copied into a
			// zero-filled 16-byte array, so an 8-byte value gets 8 trailing zero bytes and a
			// 20-byte value loses its last 4.
			set {
				if(value == null || value.Length == 0) {
					aes.GenerateIV();// regenerate and return
				} else {
					byte[] cv = new byte[16];
					Array.Copy(value, cv, value.Length >= 16 ? 16 : value.Length);
					aes.IV = cv;
				}
			}
		}

		internal override int ChunkCount { get { return m_chunkCount; } set { m_chunkCount = value; } }

		internal override int ChunkSize { get { return m_chunkSize; } set { m_chunkSize = value; } }

		/// <summary>
		/// Size of PKCS7 output, which always adds padding up to the next block: 16 bytes give 32
		/// and 20 bytes give 32.
		/// </summary>
		private int EncryptedSize(int bytes) {
			return ((bytes / 16) + 1) * 16;
		}

		private int EncryptBlock(byte[] data, int offset, int chunksz, byte[] encrypted, int encryptedOffset) {
			if(chunksz > AES_MAX_CHUNK_SIZE) {
				throw new TdbException(TdbError.INTERNAL_ERROR, String.Format("Unexpected state: AES encryption chunk size too large: {0}", chunksz));
			}
			// This is always 1 to 16, so the random-fill branch depends only on Padding being
			// None; with the PKCS7 padding set by both constructors, the else branch is taken.
			int padding = 16 - (chunksz % 16);
			ICryptoTransform encryptor = aes.CreateEncryptor();

			byte[] temp;
			if(padding > 0 && aes.Padding == PaddingMode.None) {
				temp = new byte[padding];
				if(rnd == null) {
					rnd = new RNGCryptoServiceProvider();
				}
				rnd.GetBytes(temp);
				MemoryStream en = new MemoryStream();
				CryptoStream cs = new CryptoStream(en, encryptor, CryptoStreamMode.Write);
				cs.Write(data, offset, chunksz);
				cs.Write(temp, 0, padding);
				cs.FlushFinalBlock();
				temp = en.ToArray();
				cs.Close();
			} else {
				temp = encryptor.TransformFinalBlock(data, offset, chunksz);
			}
			// The header is two little-endian 16-bit lengths: ciphertext bytes first, then
			// plaintext bytes.
			encrypted[encryptedOffset] = (byte)temp.Length;
			encrypted[encryptedOffset + 1] = (byte)(temp.Length >> 8);
			encrypted[encryptedOffset + 2] = (byte)chunksz;
			encrypted[encryptedOffset + 3] = (byte)(chunksz >> 8);
			Array.Copy(temp, 0, encrypted, encryptedOffset + 4, temp.Length);

			// Returns the write position just past this chunk, which Encrypt feeds into the next
			// call.
			return encryptedOffset + temp.Length + 4;
		}

		internal override byte[] Encrypt(byte[] data, int offset, int inLength) {
			// A new IV is generated on every call, so the same data gives different output each
			// time.
			aes.GenerateIV();
			int ivl = aes.IV.Length;
			if(ivl != 16) {
				throw new TdbException(TdbError.INTERNAL_ERROR, String.Format("AES Initialization Vector not of expected length: {0} bytes", ivl));
			}
			ICryptoTransform encryptor = aes.CreateEncryptor();

			//number of chunks needed as per configured chunk size
			int chunkSize = m_chunkSize;
			// Example: 20000 bytes at chunk size 8192 give two full chunks plus a 3616-byte last
			// chunk, so m_chunkCount becomes 3 and stays readable afterwards through ChunkCount;
			// ChunkSize must be nonzero because it is a divisor.
			m_chunkCount = inLength / m_chunkSize; //number of full chunks
			if((m_chunkCount * m_chunkSize) < inLength) {
				chunkSize = inLength - (m_chunkCount * m_chunkSize); //last partial chunk size
				m_chunkCount++;//have a last partial chunk
			}

			//define the size of the encrypted buffer: Init.Vector + metadata + chunks + last block metadata + last block
			byte[] encrypted = new byte[ivl + 4 + ((4 + EncryptedSize(m_chunkSize)) * (m_chunkCount - 1)) + 4 + EncryptedSize(chunkSize)];
			Array.Copy(aes.IV, encrypted, ivl);
			int eptr = ivl;

			//encrypted data chunk count
			encrypted[eptr++] = (byte)m_chunkCount;
			encrypted[eptr++] = (byte)(m_chunkCount >> 8);
			encrypted[eptr++] = (byte)(m_chunkCount >> 16);
			encrypted[eptr++] = (byte)(m_chunkCount >> 24);

			//break data into blocks and encrypt them
			for(int cptr = offset; cptr < (inLength + offset); cptr += m_chunkSize) {
				int block;
				// Only the last chunk can be shorter than m_chunkSize.
				if((inLength + offset - cptr - m_chunkSize) < 0) {
					block = inLength + offset - cptr; //last block
				} else {
					block = m_chunkSize;
				}
				eptr = EncryptBlock(data, cptr, block, encrypted, eptr);
			}

			// Trims the buffer when the written chunks took less room than was reserved.
			if(eptr < encrypted.Length) {
				Array.Resize(ref encrypted, eptr);
			}

			return encrypted;
		}

		internal override byte[] Decrypt(byte[] data, int offset, int inLength) {
			return aes.CreateDecryptor().TransformFinalBlock(data, offset, inLength);
		}
	}
}
