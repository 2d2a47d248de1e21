namespace ComponentAce.Compression.Libs.ZLib {
	
	internal class CRC32 {
		
		private uint[] TCRC32Table = new uint [256];
		
		public CRC32() { // Constructor
			InitCRC32();
		}
		
		
		private void InitCRC32() {  
			// Generates the 256 CRC values
			
			uint j;
			// Reflected form of the standard CRC-32 polynomial, so bits are taken least
			// significant first and each entry is the CRC of one byte value.
			const uint k = 0xEDB88320;
			
			for (uint i = 0; i < 256; i++) { // 256 combinations in 1 byte; from 0 to 255
				j = i;
				for (uint n = 8; n >= 1; n--) {
					if ((j & 1) == 1) { // Nth bit is set?
						j = (j >> 1) ^ k;
					} else {
						j = (j >> 1);
					}
				} // For n 
				TCRC32Table[i] = j;
			} // For i
		}
		
		
		public uint GetCRC32(System.IO.Stream DataStream, long IgnoreCount, long StartPos) {  
			// Calculating the CRC32 for a stream object object
			
			uint oCRC2;
			uint oCRC;
			int i;
			long ByteCount;
			long RestCount;
			int BytesRead;
			
			const int BufSize = 10240; // 10240 B = 10 KB
			
			
			byte[] RecBuffer = new byte[BufSize];
			
			long OriginalPosition = DataStream.Position; // Store the original pos
			
			// Read the whole DataStream
			DataStream.Seek(StartPos, System.IO.SeekOrigin.Begin);
			
			oCRC = 0xffffffff; // Initialize the service with $FFFFFFFF
			// Read only Size-IgnoreCount bytes of the Stream
			RestCount = DataStream.Length - StartPos - IgnoreCount;
			
			while (RestCount > 0) {
				// While not all bytes are read, or for MIN(BufferSize,RestCount) bytes 
				
				if (RestCount >=BufSize) {
					ByteCount = BufSize;
				} else {
					ByteCount = RestCount;
				}
				
				BytesRead = DataStream.Read(RecBuffer, 0, (int)ByteCount);
				if (BytesRead == 0) {
					break; // the stream ended early
				}
				
				for (i = 0; i < BytesRead; i++) {
					// The low byte of the running value XOR the data byte selects the entry; the
					// mask keeps the shifted value to 24 bits.
					oCRC = ((oCRC >> 8) & 0x00FFFFFF) ^ (TCRC32Table[(oCRC ^ RecBuffer[i]) & 0xFF]);
				} // For
				
				RestCount = RestCount - BytesRead; // Update the RestCount
				
			} // While
			
			// Final inversion; when RestCount starts at zero or below, nothing is read and the
			// result is 0.
			oCRC2 = oCRC ^ (0xFFFFFFFF);
			
			DataStream.Seek(OriginalPosition, System.IO.SeekOrigin.Begin); // to not disturb!
			
			return oCRC2;
			
		}
		
		
	} // Class CRC32
	
}
