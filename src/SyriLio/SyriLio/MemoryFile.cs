using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

using System.Reflection;

using System.Runtime.InteropServices;
using System.Diagnostics.SymbolStore;
using System.Threading;
using System.Security.Cryptography;
using System.Security;
using System.Security.Principal;

namespace SyriLio
{
	#region MemoryFile class
	//
	// This class is to handle the file
	// This will replace the Stream class.
	//
	internal class MemoryFile : IDisposable
	{
		//
		// constant variables
		//
		public enum ECreationDisposition : uint
		{
			/// <summary>
			/// These values go unchanged to CreateFile, so they must keep the Win32 numbering.
			/// </summary>
			New					= 1,
			CreateAlways		= 2,
			OpenExisting		= 3,
			OpenAlways			= 4,
			TruncateExisting	= 5,
		} // private enum ECreationDisposition : uint

		[Flags]
		public enum EFileAttributes : uint
		{
			Readonly			= 0x00000001,
			Hidden				= 0x00000002,
			System				= 0x00000004,
			Directory			= 0x00000010,
			Archive				= 0x00000020,
			Device				= 0x00000040,
			Normal				= 0x00000080,
			Temporary			= 0x00000100,
			SparseFile			= 0x00000200,
			ReparsePoint		= 0x00000400,
			Compressed			= 0x00000800,
			Offline				= 0x00001000,
			NotContentIndexed	= 0x00002000,
			Encrypted			= 0x00004000,
			Write_Through		= 0x80000000,
			Overlapped			= 0x40000000,
			NoBuffering			= 0x20000000,
			RandomAccess		= 0x10000000,
			SequentialScan		= 0x08000000,
			DeleteOnClose		= 0x04000000,
			BackupSemantics		= 0x02000000,
			PosixSemantics		= 0x01000000,
			OpenReparsePoint	= 0x00200000,
			OpenNoRecall		= 0x00100000,
			FirstPipeInstance	= 0x00080000
		} // private enum EFileAttributes : uint

		[Flags]
		public enum EFileAccess : uint
		{
			//
			//  Standart Section
			//

			GenericRead				= 0x80000000,
			GenericWrite			= 0x40000000,
			GenericExecute			= 0x20000000,
			GenericAll				= 0x10000000,
		}

		[Flags]
		private enum PageProtection : uint
		{
			/// <summary>
			/// Passed as flProtect to CreateFileMapping; the ReadWrite value must agree with the
			/// all-access view requested in MapViewOfFile.
			/// </summary>
			NoAccess				= 0x01,
			Readonly				= 0x02,
			ReadWrite				= 0x04,
			WriteCopy				= 0x08,
			Execute					= 0x10,
			ExecuteRead				= 0x20,
			ExecuteReadWrite		= 0x40,
			ExecuteWriteCopy		= 0x80,
			Guard					= 0x100,
			NoCache					= 0x200,
			WriteCombine			= 0x400,
		}

		[Flags]
		public enum EFileShare : uint
		{
			None					= 0x00,
			Read					= 0x01,
			Write					= 0x02,
			Delete					= 0x04
		} // private enum EFileShare : uint

		[Flags]
		public enum EFileMapAccess : uint
		{
			FileMapCopy				= 0x0001,
			FileMapWrite			= 0x0002,
			FileMapRead				= 0x0004,
			FileMapAllAccess		= 0x001f,
			fileMapExecute			= 0x0020,
		}

		private const int WAIT_OBJECT_0					= 0;
		private const UInt32 INFINITE					= 0xFFFFFFFF;
		private const int ERROR_ALREADY_EXISTS			= 183;          
		private const UInt32 SECURITY_DESCRIPTOR_REVISION = 1;
		private const UInt32 SECTION_MAP_READ			= (0x0004);

		/// <summary>
		/// Byte constants serve the ANSI scans and char constants the UTF-16 scans, so each search
		/// compares units of its own width.
		/// </summary>
		private const byte LineFeedA					= 0x0A;
		private const byte crA							= 0x0D;
		private const byte tabA							= 0x09;
		private const byte spaceA						= 0x20;
		private const char LineFeedW					= '\n';
		private const char crW							= '\r';
		private const char tabW							= '\t';
		private const char spaceW						= ' ';


		//
		// File Pointer Movement
		//
		public enum MoveMethod : uint
		{
			FILE_BEGIN							= 0,
			FILE_CURRENT						= 1,
			FILE_END							= 2
		}


		//
		// Extern Function Declarations
		//
		[DllImport("kernel32.dll", SetLastError=true)]
		static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, EFileMapAccess dwDesiredAccess, UInt32 dwFileOffsetHigh, UInt32 dwFileOffsetLow, UInt32 dwNumberOfBytesToMap);                
		[DllImport("kernel32.dll", SetLastError=true)]
		static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);                

		[DllImport("advapi32.dll", SetLastError=true)] static extern
		bool InitializeSecurityDescriptor(ref SECURITY_DESCRIPTOR sd, uint dwRevision);

		[DllImport("advapi32.dll", SetLastError=true)] static extern
		bool SetSecurityDescriptorDacl( ref SECURITY_DESCRIPTOR sd,
			bool daclPresent, IntPtr dacl, bool daclDefaulted);

		[DllImport("kernel32.dll")]
		static extern IntPtr CreateEvent(ref SECURITY_ATTRIBUTES sa, bool bManualReset, bool bInitialState, string lpName);            
		[DllImport("kernel32.dll")]
		static extern bool PulseEvent(IntPtr hEvent);                
		[DllImport("kernel32.dll")]
		static extern bool SetEvent(IntPtr hEvent);                

		[DllImport("kernel32.dll",SetLastError=true)]
		static extern IntPtr CreateFileMapping(IntPtr hFile, ref SECURITY_ATTRIBUTES lpFileMappingAttributes, PageProtection flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

		[DllImport("kernel32.dll",SetLastError=true)]
		static extern bool CloseHandle(IntPtr hHandle);

		/// <summary>
		/// Field order and widths must match the Win32 structure; nLength is filled from
		/// Marshal.SizeOf rather than a literal.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]private struct SECURITY_ATTRIBUTES {        
			public int nLength;        
			public IntPtr lpSecurityDescriptor;        
			public int bInheritHandle;        
		}    
        
		/// <summary>
		/// InitializeSecurityDescriptor writes into this by reference, so its layout must match the
		/// absolute-format descriptor.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] private struct SECURITY_DESCRIPTOR {        
			public byte revision;        
			public byte size;        
			public short control;        
			public IntPtr owner;        
			public IntPtr group;        
			public IntPtr sacl;        
			public IntPtr dacl;        
		}

		[DllImport("kernel32", ExactSpelling=true, SetLastError=true)]
		static extern int WaitForSingleObject(IntPtr handle, uint milliseconds);


		[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern IntPtr CreateFile(
			string lpFileName,
			EFileAccess dwDesiredAccess,
			EFileShare dwShareMode,
			ref SECURITY_ATTRIBUTES lpSecurityAttributes,
			ECreationDisposition dwCreationDisposition,
			EFileAttributes dwFlagsAndAttributes,
			IntPtr hTemplateFile
		);

		[DllImport("kernel32.dll")]
		static extern bool GetFileSizeEx(IntPtr hFile, out Int64 lpFileSize);

		[DllImport("kernel32.dll",SetLastError=true)]
		static extern bool SetEndOfFile(IntPtr hFile);

		[DllImport("kernel32.dll")]
		static extern bool SetFilePointerEx(
						  IntPtr hFile,
						  Int64 liDistanceToMove,
						  IntPtr lpNewFilePointer,
						  UInt32 dwMoveMethod
						  );


		//
		// internal variables
		//
		private IntPtr				FileHandle		= IntPtr.Zero;
		private IntPtr				FileMapping		= IntPtr.Zero;
		/// <summary>
		/// Base address of the mapped view; every other pointer is kept relative to it and rebuilt
		/// from an offset whenever the view is remapped.
		/// </summary>
		private IntPtr				FilePointer		= IntPtr.Zero;
		/// <summary>
		/// Start of the next unread line; reads and searches begin here.
		/// </summary>
		private IntPtr				LinePointer		= IntPtr.Zero;
		/// <summary>
		/// Start of the line last returned or found; equal to LinePointer when no line is current.
		/// </summary>
		private IntPtr				CurrentPointer	= IntPtr.Zero;
		private bool				IsUnicodeFile	= false;
		/// <summary>
		/// Set when deletions shrank FileSize in memory only; the file on disk keeps its old length
		/// until SetEOF or Dispose cuts it.
		/// </summary>
		private bool				EOFUpdated		= false;
		private int					CurrentLineLen	= 0;
		/// <summary>
		/// Logical length in bytes, including a byte order mark; it can be smaller than the mapped
		/// length after deletions.
		/// </summary>
		private Int64				FileSize;
		/// <summary>
		/// Length the current view was mapped with; growth beyond it forces a remap in
		/// SetMemorySize.
		/// </summary>
		private Int64				OriginalSize;



		//
		// public functions
		//

		public unsafe MemoryFile(string FileName)
		{
			SECURITY_DESCRIPTOR sd = new SECURITY_DESCRIPTOR();
			if (!InitializeSecurityDescriptor(ref sd, SECURITY_DESCRIPTOR_REVISION))
				throw new Exception("Failed to initializes the security descriptor.");
			// A present but null DACL puts no access restriction on the objects created with sa.
			if (!SetSecurityDescriptorDacl(ref sd, true, IntPtr.Zero,false))
				throw new Exception("Failed to initializes the security descriptor");
			SECURITY_ATTRIBUTES sa = new SECURITY_ATTRIBUTES();
			sa.nLength = Marshal.SizeOf(sa);
			sa.bInheritHandle = 0;
			// The descriptor is copied to unmanaged memory because sa carries only a pointer; it
			// must stay allocated until CreateFile and CreateFileMapping have returned.
			IntPtr pSD = Marshal.AllocHGlobal(Marshal.SizeOf(sd));
			try
			{
				Marshal.StructureToPtr(sd, pSD, false);  
				sa.lpSecurityDescriptor = pSD;

				FileHandle = CreateFile(
					FileName, 
					EFileAccess.GenericAll, 
					EFileShare.Read, 
					ref sa,
					ECreationDisposition.OpenExisting,
					(EFileAttributes.Normal),
					IntPtr.Zero);

				// CreateFile signals failure with INVALID_HANDLE_VALUE (-1), so both that and zero
				// are rejected.
				if (FileHandle == IntPtr.Zero || FileHandle == new IntPtr(-1))
					throw (new IOException("File open error, ret = "+Marshal.GetLastWin32Error()));


				// Maximum size 0,0 maps the file at its current length, which means an empty file
				// cannot be mapped.
				FileMapping = CreateFileMapping(
					this.FileHandle, 
					ref sa, 
					PageProtection.ReadWrite, 
					0, 
					0, 
					null);
				if (FileMapping == IntPtr.Zero)
					throw (new IOException("File mapping error, ret = "+Marshal.GetLastWin32Error()));

				// A length of 0 maps the whole mapping, so the view covers every byte of the file.
				FilePointer = MapViewOfFile(
					this.FileMapping,
					EFileMapAccess.FileMapAllAccess,
					0,
					0,
					0);
				if (FilePointer == IntPtr.Zero)
					throw (new IOException("File view error, ret = "+Marshal.GetLastWin32Error()));
			
				GetFileSizeEx(FileHandle, out FileSize);
				OriginalSize = FileSize;
			
				LinePointer = FilePointer;
				CurrentPointer = FilePointer;
			
				byte *p = (byte *)FilePointer.ToPointer();
				// FF FE is the UTF-16 little-endian byte order mark; any other start makes the
				// file be treated as single-byte ANSI text.
				if (*p == 0xFF && *(p+1) == 0xFE) 
				{
					IsUnicodeFile = true;
					// Only the line pointers skip the mark; FilePointer still points at it, so
					// offsets from the file start include those 2 bytes.
					LinePointer = CurrentPointer = new IntPtr(p+2);	// the lines start after the byte order mark
				}

			}
			catch
			{
				// Releases whatever handles were obtained before the failure; Dispose checks each
				// one for zero, so partial setup is handled.
				Dispose();
				throw;
			}
			finally
			{
				// Runs on success and failure; sa is not kept afterwards because its descriptor
				// pointer no longer refers to valid memory.
				Marshal.FreeHGlobal(pSD);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool disposed=false;

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				// The view and mapping are released before SetEndOfFile, because the file cannot
				// be shortened while a view of it is mapped.
				if (this.FilePointer != IntPtr.Zero)
				{
					UnmapViewOfFile(FilePointer);
					FilePointer = IntPtr.Zero;
				}
				if (this.FileMapping != IntPtr.Zero)
				{
					CloseHandle(FileMapping);
					FileMapping = IntPtr.Zero;
				}
				if (this.FileHandle != IntPtr.Zero)
				{
					// Applies pending deletions on disk; failures are only traced and disposal
					// continues.
					if (EOFUpdated)
					{
						if (!SetFilePointerEx(this.FileHandle, FileSize, 
							IntPtr.Zero, (uint)MoveMethod.FILE_BEGIN))
						{
							Trace.WriteLine("Ret="+Marshal.GetLastWin32Error());
						}
						
						if(!SetEndOfFile(FileHandle))
						{
							Trace.WriteLine("Ret="+Marshal.GetLastWin32Error());
						}

						EOFUpdated = false;
					}

					CloseHandle(this.FileHandle);
					FileHandle = IntPtr.Zero;
				}

				// Makes a second Dispose call a no-op.
				disposed=true;
			}
		}

		/// <summary>
		/// ptr is a byte offset even in UTF-16 files; with a byte order mark, offset 0 from
		/// FILE_BEGIN points at the mark, not the first line. CurrentPointer is reset as well, so
		/// GetCurrentLine returns null until the next read.
		/// </summary>
		public unsafe void SetFilePointer(Int64 ptr, MoveMethod mthd)
		{
			switch(mthd)
			{
				case MoveMethod.FILE_BEGIN:
					LinePointer = new IntPtr((byte *)FilePointer.ToPointer() + ptr);
					break;
				case MoveMethod.FILE_CURRENT:
					LinePointer = new IntPtr((byte *)LinePointer.ToPointer() + ptr);
					break;
				case MoveMethod.FILE_END:
					LinePointer = new IntPtr((byte *)FilePointer.ToPointer() + FileSize + ptr);
					break;
			} // switch(mthd)
			CurrentPointer = LinePointer;
		} // public void SetFilePointer(Int64 ptr, MoveMethod mthd)


		//
		// to get the characters til the new line
		//
		public String ReadLine()
		{
			if (IsUnicodeFile)
				return ReadLineW();
			else
				return ReadLineA();
		} // public String ReadLine()

		/// <summary>
		/// Returns the line at LinePointer without its LF and any CRs before it, or null at the
		/// logical end. For "ab\r\n" it returns "ab", sets CurrentLineLen to 2 and advances
		/// LinePointer by 4 bytes.
		/// </summary>
		private unsafe String ReadLineA()
		{
			byte *p = (byte *)LinePointer.ToPointer();
			byte *p1 = p;
			byte *eofp = (byte *)FilePointer.ToPointer() + FileSize;
			IntPtr ip;

			if (p == eofp)
			{
				return null;
			} // if (p == eofp)
			CurrentPointer = LinePointer;

			// search the linefeed
			while (p != eofp && *p != LineFeedA)
			{
				p++;
			} // while...

			byte *p2 = p;
			// Every trailing CR is dropped, so "a\r\r\n" yields "a"; the p2 > p1 bound keeps a
			// line of only CRs from reaching into the previous line.
			while (p2 >p1 && *(p2-1) == crA)
			{
				p2--;
			}
			// find the next starting position
			if (p != eofp)
				p++;
			// A last line without LF leaves LinePointer at the end, so the next call returns null.
			LinePointer = new IntPtr(p);

			int len = (int)(p2-p1);
			CurrentLineLen = len;
			ip = new IntPtr(p1);
			// The bytes are decoded with the system ANSI code page.
			return Marshal.PtrToStringAnsi(ip, len);
		} // private String ReadLineA()

		private unsafe String ReadLineW()
		{
			char *p = (char *)LinePointer.ToPointer();
			char *p1 = p;
			// FileSize/2*2 rounds down to whole chars: with FileSize 7 the end is byte 6, so an
			// odd trailing byte is never read as half a char.
			char *eofp = (char *)((byte *)FilePointer.ToPointer() + FileSize/2*2);
			IntPtr ip;

			if (p == eofp)
			{
				return null;
			} // if (p == eofp)
			CurrentPointer = LinePointer;

			// search the linefeed
			while (p != eofp && *p != LineFeedW)
			{
				p++;
			} // while...

			char *p2 = p;
			while (p2 >p1 && *(p2-1) == crW)
			{
				p2--;
			}
			// find the next starting position
			if (p != eofp)
				p++;
			LinePointer = new IntPtr(p);

			// len counts chars here, not bytes; GetCurrentLine relies on this for PtrToStringUni.
			int len = (int)(p2-p1);
			CurrentLineLen = len;
			ip = new IntPtr(p1);
			return Marshal.PtrToStringUni(ip, len);
		} // private String ReadLineW()

		//
		// to delete a line
		//
		public void DeleteCurrentLine()
		{
			// Removes the line last returned together with its terminator, because LinePointer
			// already lies past its LF.
			DeleteSection(CurrentPointer, LinePointer);
		} // public void DeleteCurrentLine()

		//
		// to delete a section
		//
		public unsafe void DeleteSection(IntPtr StartPointer, IntPtr EndPointer)
		{
			if (StartPointer.ToInt64() == EndPointer.ToInt64())
				return;

			// delete to the END of file
			if (EndPointer == IntPtr.Zero)
			{
				// An EndPointer of zero cuts everything from StartPointer onward; only the logical
				// size changes here.
				FileSize = StartPointer.ToInt64() - FilePointer.ToInt64();
				EOFUpdated = true;
				LinePointer = StartPointer;
				CurrentPointer = StartPointer;
				return;
			}

			// find the last byte
			Int64 LastDataLen = FileSize - (EndPointer.ToInt64()-FilePointer.ToInt64());
			// LastDataLen is the byte count from EndPointer to the logical end. With FileSize 100,
			// start at offset 10 and end at 30, 70 bytes move to offset 10 and FileSize becomes
			// 80.
			byte *sp = (byte *)EndPointer.ToPointer();
			byte *dp = (byte *)StartPointer.ToPointer();

			// copy to the start pointer
			Int64 cnt = 0;
			// A forward byte copy is correct for the overlap only because the destination lies
			// before the source, so StartPointer must precede EndPointer.
			while (cnt < LastDataLen)
			{
				// copy 1 byte
				*dp = *sp;
				cnt++;
				sp++; dp++;
			} // for (int j=0; cnt < ...)
			FileSize = (StartPointer.ToInt64()-FilePointer.ToInt64()) + LastDataLen;
			// Bytes past the new FileSize stay in the file until SetEOF or Dispose truncates it.
			EOFUpdated = true;
			LinePointer = StartPointer;
			CurrentPointer = StartPointer;
		} // public unsafe void DeleteSection(IntPtr StartPointer, IntPtr EndPointer)

		//
		// set a new end of file
		//
		public void SetEOF()
		{
			// Nothing to do unless a deletion shrank the logical size.
			if (!EOFUpdated)
				return;

			// save the offset
			long FileOffset = LinePointer.ToInt64() - FilePointer.ToInt64();
			// Offsets are saved because the new view may get a different base address, which would
			// leave raw pointers dangling.
			long LineOffset = CurrentPointer.ToInt64() - FilePointer.ToInt64();

			// close the handle
			UnmapViewOfFile(FilePointer);
			FilePointer = IntPtr.Zero;
			// The mapping must be closed as well as the view before SetEndOfFile can shorten the
			// file.
			CloseHandle(FileMapping);
			FileMapping = IntPtr.Zero;

			// set the EOF
			// Set the file pointer to the end of the file 
			if (!SetFilePointerEx(this.FileHandle, FileSize, 
				IntPtr.Zero, (uint)MoveMethod.FILE_BEGIN))
			{
				// Failures are only traced; the remap below still runs.
				Trace.WriteLine("Ret="+Marshal.GetLastWin32Error());
			}

			// Truncate the file at the current file pointer position 
			if(!SetEndOfFile(FileHandle))
			{
				Trace.WriteLine("Ret="+Marshal.GetLastWin32Error());
			}

			// recreate the pointer
			SECURITY_DESCRIPTOR sd = new SECURITY_DESCRIPTOR();
			if (!InitializeSecurityDescriptor(ref sd, SECURITY_DESCRIPTOR_REVISION))
				throw new Exception("Failed to initializes the security descriptor.");
			if (!SetSecurityDescriptorDacl(ref sd, true, IntPtr.Zero,false))
				throw new Exception("Failed to initializes the security descriptor");
			SECURITY_ATTRIBUTES sa = new SECURITY_ATTRIBUTES();
			sa.nLength = Marshal.SizeOf(sa);
			sa.bInheritHandle = 0;
			IntPtr pSD = Marshal.AllocHGlobal(Marshal.SizeOf(sd));
			try
			{
				Marshal.StructureToPtr(sd, pSD, false);  
				sa.lpSecurityDescriptor = pSD;

				FileMapping = CreateFileMapping(
					this.FileHandle, 
					ref sa, 
					PageProtection.ReadWrite, 
					0, 
					0, 
					null);

				FilePointer = MapViewOfFile(
					this.FileMapping,
					EFileMapAccess.FileMapAllAccess,
					0,
					0,
					0);

				GetFileSizeEx(FileHandle, out FileSize);
				// OriginalSize now equals the truncated length, so later growth is measured
				// against the new mapping.
				OriginalSize = FileSize;
			}
			finally
			{
				Marshal.FreeHGlobal(pSD);
			}

			// update the position
			LinePointer = new IntPtr(FilePointer.ToInt64() + FileOffset);
			CurrentPointer = new IntPtr(FilePointer.ToInt64() + LineOffset);
		} // public void SetEOF()

		//
		// get the current line
		//
		public String GetCurrentLine()
		{
			// Null when no line is current, for example right after SetFilePointer or AppendLine;
			// otherwise the length comes from the last read or search.
			if (LinePointer.ToInt64() == CurrentPointer.ToInt64())
				return null;
			else
			{
				if (IsUnicodeFile)
					return Marshal.PtrToStringUni(CurrentPointer, CurrentLineLen);
				else
					return Marshal.PtrToStringAnsi(CurrentPointer, CurrentLineLen);
			}
		} // public String GetCurrentLine()

		//
		// find a string
		//
		public IntPtr FindLine(String line, bool IgnoreCase)
		{
			// Whole-line match from LinePointer onward, ignoring CRs before the LF. On success it
			// returns the line start and moves LinePointer past the line; on failure it returns
			// IntPtr.Zero and leaves both pointers at the end.
			if (IsUnicodeFile)
				if (IgnoreCase)
					return FindLineIgnoreCaseW(line);
				else
					return FindLineW(line);
			else
				if (IgnoreCase)
					return FindLineIgnoreCaseA(line);
				else
					return FindLineA(line);
		}

		//
		// find a line from the current pointer
		//
		private unsafe IntPtr FindLineA(String line)
		{
			// get the bytes
			byte[] linea = System.Text.Encoding.ASCII.GetBytes(line);
			// ASCII encoding replaces non-ASCII chars with '?', so such patterns only match a
			// literal '?'.
			int	lb = linea.Length;

			// fixed string memory
			fixed (byte *ip = linea)
			{
				byte *p = (byte *)LinePointer.ToPointer();
				byte *p1 = (byte *)LinePointer.ToPointer();
				byte *eofp = (byte *)FilePointer.ToPointer() + FileSize;
				byte *p2;
				int i;

				if (p == eofp)
					return IntPtr.Zero;

				bool Found = false;
				while (!Found)
				{
					CurrentPointer = LinePointer;
					p2 = ip;

					// Compares from the line start until the pattern is used up, a byte differs or
					// the data ends.
					for (i=0; i < lb && p != eofp && *p == *p2; i++, p++, p2++)
						;

					// A full match that is only a prefix of a longer line falls through and the
					// line is skipped. An empty pattern matches the first line that holds only
					// CRs.
					if (i == lb)	// match
					{	// at the end of the line?
						while (p != eofp && *p == crA)
							p++;
						if (p == eofp)
						{
							LinePointer = new IntPtr(p);
							CurrentLineLen = lb;
							return CurrentPointer;
						}
						else if (*p == LineFeedA)
						{
							p++;
							LinePointer = new IntPtr(p);
							CurrentLineLen = lb;
							return CurrentPointer;
						}
					} // if (i == lb)	// match


					// end of file?
					if (p == eofp)
					{
						// Both pointers are left at the end so that later reads return null.
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					// search the next line
					while (p != eofp && *p != LineFeedA)
					{
						++p;
					} // while...

					// reaches the end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}
	
					// find the next starting position
					++p;
					if (p == eofp)
					{
						// An LF as the very last byte leaves no further line to test, so the
						// search fails here.
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					LinePointer = new IntPtr(p);
				} // while (!Found)
				return IntPtr.Zero;
			} // fixed (byte *)
		} // private unsafe IntPtr FindLineA(String line)


		private unsafe IntPtr FindLineIgnoreCaseA(String line)
		{
			// get the bytes
			byte[] linea = System.Text.Encoding.ASCII.GetBytes(line.ToLower());
			// Each position accepts either the lower- or upper-case form. ToLower and ToUpper use
			// the current culture and map char by char, so both arrays have lb entries.
			byte[] lineb = System.Text.Encoding.ASCII.GetBytes(line.ToUpper());
			int	lb = linea.Length;

			// fixed string memory
			fixed (byte *ip = linea, jp=lineb)
			{
				byte *p = (byte *)LinePointer.ToPointer();
				byte *p1 = (byte *)LinePointer.ToPointer();
				byte *eofp = (byte *)FilePointer.ToPointer() + FileSize;
				int i;

				if (p == eofp)
					return IntPtr.Zero;

				bool Found = false;
				while (!Found)
				{
					CurrentPointer = LinePointer;

					for (i=0; i < lb && p != eofp && (*p == ip[i] || *p == jp[i]); i++, p++)
						;

					if (i == lb)	// match
					{	// at the end of the line?
						while (p != eofp && *p == crA)
							p++;
						if (p == eofp)
						{
							LinePointer = new IntPtr(p);
							CurrentLineLen = lb;
							return CurrentPointer;
						}
						else if (*p == LineFeedA)
						{
							p++;
							LinePointer = new IntPtr(p);
							CurrentLineLen = lb;
							return CurrentPointer;
						}
					} // if (i == lb)	// match


					// end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					// search the next line
					while (p != eofp && *p != LineFeedA)
					{
						++p;
					} // while...

					// reaches the end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}
	
					// find the next starting position
					++p;
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					LinePointer = new IntPtr(p);
				} // while (!Found)
				return IntPtr.Zero;
			} // fixed (byte *)
		} // private unsafe IntPtr FindLineIgnoreCaseA(String line)

		private unsafe IntPtr FindLineW(String line)
		{
			// get the bytes
			byte[] linea = System.Text.Encoding.Unicode.GetBytes(line);
			// UTF-16 uses 2 bytes per char, so lb counts chars.
			int	lb = linea.Length/2;

			// fixed string memory
			fixed (byte *ip = linea)
			{
				char *p = (char *)LinePointer.ToPointer();
				char *p1 = (char *)LinePointer.ToPointer();
				char *eofp = (char *)((byte *)FilePointer.ToPointer() + FileSize/2*2);
				char *p2;
				int i;

				if (p == eofp)
					return IntPtr.Zero;

				bool Found = false;
				while (!Found)
				{
					CurrentPointer = LinePointer;
					// The pinned byte array is read as chars; it stays valid only inside the fixed
					// block.
					p2 = (char *)ip;

					for (i=0; i < lb && p != eofp && *p == *p2; i++, p++, p2++)
						;

					if (i == lb)	// match
					{	// at the end of the line?
						while (p != eofp && *p == crW)
							p++;
						if (p == eofp)
						{
							LinePointer = new IntPtr(p);
							CurrentLineLen = lb;
							return CurrentPointer;
						}
						else if (*p == LineFeedW)
						{
							p++;
							LinePointer = new IntPtr(p);
							CurrentLineLen = lb;
							return CurrentPointer;
						}
					} // if (i == lb)	// match


					// end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					// search the next line
					while (p != eofp && *p != LineFeedW)
					{
						++p;
					} // while...

					// reaches the end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}
	
					// find the next starting position
					++p;
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					LinePointer = new IntPtr(p);
				} // while (!Found)
				return IntPtr.Zero;
			} // fixed (byte *)
		} // private unsafe IntPtr FindLineW(String line)

		private unsafe IntPtr FindLineIgnoreCaseW(String line)
		{
			// get the bytes
			byte[] linea = System.Text.Encoding.Unicode.GetBytes(line.ToLower());
			byte[] lineb = System.Text.Encoding.Unicode.GetBytes(line.ToUpper());
			int	lb = linea.Length/2;

			// fixed string memory
			fixed (byte *ip = linea, jp=lineb)
			{
				char *p = (char *)LinePointer.ToPointer();
				char *p1 = (char *)LinePointer.ToPointer();
				char *eofp = (char *)((byte *)FilePointer.ToPointer() + FileSize/2*2);
				char *kp = (char *)ip;
				char *lp = (char *)jp;
				int i;

				if (p == eofp)
					return IntPtr.Zero;

				bool Found = false;
				while (!Found)
				{
					CurrentPointer = LinePointer;

					for (i=0; i < lb && p != eofp && (*p == kp[i] || *p == lp[i]); i++, p++)
						;

					if (i == lb)	// match
					{	// at the end of the line?
						while (p != eofp && *p == crW)
							p++;
						if (p == eofp)
						{
							LinePointer = new IntPtr(p);
							CurrentLineLen = lb;
							return CurrentPointer;
						}
						else if (*p == LineFeedW)
						{
							p++;
							LinePointer = new IntPtr(p);
							CurrentLineLen = lb;
							return CurrentPointer;
						}
					} // if (i == lb)	// match


					// end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					// search the next line
					while (p != eofp && *p != LineFeedW)
					{
						++p;
					} // while...

					// reaches the end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}
	
					// find the next starting position
					++p;
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					LinePointer = new IntPtr(p);
				} // while (!Found)
				return IntPtr.Zero;
			} // fixed (byte *)
		} // private unsafe IntPtr FindLineIgnoreCaseW(String line)


		//
		// find a line from the current pointer
		//
		public IntPtr FindLineStartsWith(String line, bool IgnoreCase = false)
		{
			// Prefix match: finds the first line starting with the text. CurrentLineLen covers the
			// whole matched line without its CR/LF, not just the prefix.
			if (IsUnicodeFile)
				if (IgnoreCase)
					return FindLineStartsWithIgnoreCaseW(line);
				else
					return FindLineStartsWithW(line);
			else
				if (IgnoreCase)
					return FindLineStartsWithIgnoreCaseA(line);
				else
					return FindLineStartsWithA(line);
		}

		private unsafe IntPtr FindLineStartsWithA(String line)
		{
			// get the bytes
			byte[] linea = System.Text.Encoding.ASCII.GetBytes(line);
			int	lb = linea.Length;

			// fixed string memory
			fixed (byte *ip = linea)
			{
				byte *p = (byte *)LinePointer.ToPointer();
				byte *p1 = (byte *)LinePointer.ToPointer();
				byte *eofp = (byte *)FilePointer.ToPointer() + FileSize;
				byte *p2, p3;
				int i;

				if (p == eofp)
					return IntPtr.Zero;

				bool Found = false;
				while (!Found)
				{
					CurrentPointer = LinePointer;
					p2 = ip;

					for (i=0; i < lb && p != eofp && *p == *p2; i++, p++, p2++)
						;

					if (i == lb)	// match
					{	// find the end of the line
						while (p != eofp && *p != LineFeedA)
						{
							p++;
						} // while...
						p3 = p;
						while (p3 >p1 && *(p3-1) == crA)
						{
							p3--;
						}
						// For the line "abc\r\n" with prefix "ab", the length is 3.
						CurrentLineLen = (int)(p3-(byte *)CurrentPointer.ToPointer());

						// reaches the end of file?
						if (p == eofp)
						{
							LinePointer = new IntPtr(eofp);
							return CurrentPointer;
						}
	
						// find the next starting position
						p++;
						LinePointer = new IntPtr(p);
						return CurrentPointer;
					} // if (i == lb)	// match


					// end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					// search the next line
					while (p != eofp && *p != LineFeedA)
					{
						++p;
					} // while...

					// reaches the end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}
	
					// find the next starting position
					++p;
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					LinePointer = new IntPtr(p);
				} // while (!Found)
				return IntPtr.Zero;
			} // fixed (byte *)
		} // private unsafe IntPtr FindLineStartsWithA(String line)

		private unsafe IntPtr FindLineStartsWithIgnoreCaseA(String line)
		{
			// get the bytes
			byte[] linea = System.Text.Encoding.ASCII.GetBytes(line.ToLower());
			byte[] lineb = System.Text.Encoding.ASCII.GetBytes(line.ToUpper());
			int	lb = linea.Length;

			// fixed string memory
			fixed (byte *ip = linea, jp = lineb)
			{
				byte *p = (byte *)LinePointer.ToPointer();
				byte *p1 = (byte *)LinePointer.ToPointer();
				byte *eofp = (byte *)FilePointer.ToPointer() + FileSize;
				byte *p3;
				int i;

				if (p == eofp)
					return IntPtr.Zero;

				bool Found = false;
				while (!Found)
				{
					CurrentPointer = LinePointer;

					for (i=0; i < lb && p != eofp && (*p == ip[i] || *p == jp[i]); i++, p++)
						;

					if (i == lb)	// match
					{	// find the end of the line
						while (p != eofp && *p != LineFeedA)
						{
							p++;
						} // while...
						p3 = p;
						while (p3 >p1 && *(p3-1) == crA)
						{
							p3--;
						}
						CurrentLineLen = (int)(p3-(byte *)CurrentPointer.ToPointer());

						// reaches the end of file?
						if (p == eofp)
						{
							LinePointer = new IntPtr(eofp);
							return CurrentPointer;
						}
	
						// find the next starting position
						p++;
						LinePointer = new IntPtr(p);
						return CurrentPointer;
					} // if (i == lb)	// match


					// end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					// search the next line
					while (p != eofp && *p != LineFeedA)
					{
						++p;
					} // while...

					// reaches the end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}
	
					// find the next starting position
					++p;
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					LinePointer = new IntPtr(p);
				} // while (!Found)
				return IntPtr.Zero;
			} // fixed (byte *)
		} // private unsafe IntPtr FindLineStartsWithIgnoreCaseA(String line)

		private unsafe IntPtr FindLineStartsWithW(String line)
		{
			// get the bytes
			byte[] linea = System.Text.Encoding.Unicode.GetBytes(line);
			int	lb = linea.Length/2;

			// fixed string memory
			fixed (byte *ip = linea)
			{
				char *p = (char *)LinePointer.ToPointer();
				char *p1 = (char *)LinePointer.ToPointer();
				char *eofp = (char *)((byte *)FilePointer.ToPointer() + FileSize/2*2);
				char *p2, p3;
				int i;

				if (p == eofp)
					return IntPtr.Zero;

				bool Found = false;
				while (!Found)
				{
					CurrentPointer = LinePointer;
					p2 = (char *)ip;

					for (i=0; i < lb && p != eofp && *p == *p2; i++, p++, p2++)
						;

					if (i == lb)	// match
					{	// find the end of the line
						while (p != eofp && *p != LineFeedW)
						{
							p++;
						} // while...
						p3 = p;
						while (p3 >p1 && *(p3-1) == crW)
						{
							p3--;
						}
						CurrentLineLen = (int)(p3-(char *)CurrentPointer.ToPointer());

						// reaches the end of file?
						if (p == eofp)
						{
							LinePointer = new IntPtr(p);
							return CurrentPointer;
						}
	
						// find the next starting position
						p++;
						LinePointer = new IntPtr(p);
						return CurrentPointer;
					} // if (i == lb)	// match


					// end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					// search the next line
					while (p != eofp && *p != LineFeedW)
					{
						++p;
					} // while...

					// reaches the end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}
	
					// find the next starting position
					++p;
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					LinePointer = new IntPtr(p);
				} // while (!Found)
				return IntPtr.Zero;
			} // fixed (byte *)
		} // private unsafe IntPtr FindLineStartsWithW(String line)

		private unsafe IntPtr FindLineStartsWithIgnoreCaseW(String line)
		{
			// get the bytes
			byte[] linea = System.Text.Encoding.Unicode.GetBytes(line.ToLower());
			byte[] lineb = System.Text.Encoding.Unicode.GetBytes(line.ToUpper());
			int	lb = linea.Length/2;

			// fixed string memory
			fixed (byte *ip = linea, jp=lineb)
			{
				char *p = (char *)LinePointer.ToPointer();
				char *p1 = (char *)LinePointer.ToPointer();
				char *eofp = (char *)((byte *)FilePointer.ToPointer() + FileSize/2*2);
				char *p3;
				char *kp = (char *)ip;
				char *lp = (char *)jp;
				int i;

				if (p == eofp)
					return IntPtr.Zero;

				bool Found = false;
				while (!Found)
				{
					CurrentPointer = LinePointer;

					for (i=0; i < lb && p != eofp && (*p == kp[i] || *p == lp[i]); i++, p++)
						;

					if (i == lb)	// match
					{	// find the end of the line
						while (p != eofp && *p != LineFeedW)
						{
							p++;
						} // while...
						p3 = p;
						while (p3 >p1 && *(p3-1) == crW)
						{
							p3--;
						}
						CurrentLineLen = (int)(p3-(char *)CurrentPointer.ToPointer());

						// reaches the end of file?
						if (p == eofp)
						{
							LinePointer = new IntPtr(eofp);
							return CurrentPointer;
						}
	
						// find the next starting position
						p++;
						LinePointer = new IntPtr(p);
						return CurrentPointer;
					} // if (i == lb)	// match


					// end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					// search the next line
					while (p != eofp && *p != LineFeedW)
					{
						++p;
					} // while...

					// reaches the end of file?
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}
	
					// find the next starting position
					++p;
					if (p == eofp)
					{
						CurrentPointer = LinePointer = new IntPtr(eofp);
						return IntPtr.Zero;
					}

					LinePointer = new IntPtr(p);
				} // while (!Found)
				return IntPtr.Zero;
			} // fixed (byte *)
		} // private unsafe IntPtr FindLineStartsWithIgnoreCaseW(String line)



		//
		// extend the file size and update the file mapping
		//
		private void SetMemorySize(Int64 addsize)
		{
			// Shrinking, or growth within the mapped length, only changes FileSize; a remap
			// happens only past OriginalSize.
			FileSize += addsize;
			
			if (FileSize > OriginalSize)
			{
				// save the offset
				long FileOffset = LinePointer.ToInt64() - FilePointer.ToInt64();
				// Offsets are saved because remapping may move the base address.
				long LineOffset = CurrentPointer.ToInt64() - FilePointer.ToInt64();

				// The view and mapping are released first, since SetEndOfFile cannot change the
				// length of a mapped file. The new mapping with size 0,0 then covers the extended
				// length.
				if (FilePointer != IntPtr.Zero)
				{
					UnmapViewOfFile(FilePointer);
					FilePointer = IntPtr.Zero;
				}
				if (FileMapping != IntPtr.Zero)
				{
					CloseHandle(FileMapping);
					FileMapping = IntPtr.Zero;
				}

				// Set the file pointer to the end of the file 
				if (!SetFilePointerEx(this.FileHandle, FileSize, 
					IntPtr.Zero, (uint)MoveMethod.FILE_BEGIN))
				{
					Trace.WriteLine("Ret="+Marshal.GetLastWin32Error());
				}

				// Truncate the file at the current file pointer position 
				if(!SetEndOfFile(FileHandle))
				{
					Trace.WriteLine("Ret="+Marshal.GetLastWin32Error());
				}

				SECURITY_ATTRIBUTES sa = new SECURITY_ATTRIBUTES();
				sa.nLength = Marshal.SizeOf(sa);
				sa.bInheritHandle = 0;
				// A null descriptor gives the new mapping the default security.
				sa.lpSecurityDescriptor = IntPtr.Zero;

				FileMapping = CreateFileMapping(
					this.FileHandle, 
					ref sa, 
					PageProtection.ReadWrite, 
					0, 
					0, 
					null);

				FilePointer = MapViewOfFile(
					this.FileMapping,
					EFileMapAccess.FileMapAllAccess,
					0,
					0,
					0);

				OriginalSize = FileSize;
				// Cleared because the on-disk length now equals FileSize, which also puts any
				// earlier pending truncation into effect.
				EOFUpdated = false;

				// update the position
				LinePointer = new IntPtr(FilePointer.ToInt64() + FileOffset);
				CurrentPointer = new IntPtr(FilePointer.ToInt64() + LineOffset);
			} // if (FileSize > OriginalSize)
		} // private void SetMemorySize(Int64 addsize)

		//
		// add a line
		//
		public unsafe void AppendLine(String line)
		{
			byte[] lineb;
			if (this.IsUnicodeFile)
			{
				// Reads the last whole char. When the file does not end in CR or LF, a CRLF is
				// prepended so the text starts its own line. This expects at least one byte, or
				// one char in UTF-16 files.
				char x = *((char *)((byte *)FilePointer.ToPointer() + (FileSize/2*2) - 2));
				if (x != LineFeedW && x != crW)
					lineb = System.Text.Encoding.Unicode.GetBytes("\r\n" + line + "\r\n");
				else
					lineb = System.Text.Encoding.Unicode.GetBytes(line + "\r\n");
			}
			else
			{
				// Example: file "x" with line "y" becomes "x\r\ny\r\n".
				byte x = *((byte *)FilePointer.ToPointer() + FileSize - 1);
				if (x != LineFeedA && x != crA)
					lineb = System.Text.Encoding.ASCII.GetBytes("\r\n" + line + "\r\n");
				else
					lineb = System.Text.Encoding.ASCII.GetBytes(line + "\r\n");
			
			}
			// The offset is taken before SetMemorySize because the view base may change.
			Int64 LineOffset = FileSize;

			// set the memory block
			SetMemorySize(lineb.Length);
			
			// write the data
			CurrentPointer = new IntPtr(FilePointer.ToInt64() + LineOffset);
			// The pointer is rebuilt after the remap; one taken before could point at an unmapped
			// view.
			byte *p = (byte *)CurrentPointer.ToPointer();
			fixed (byte *ip = lineb)
			{
				for (int i=0; i < lineb.Length; i++)
				{
					p[i] = ip[i];
				} // for (int i=0; ...)
			}

			// update the pointer
			CurrentPointer = LinePointer = new IntPtr(FilePointer.ToInt64() + FileSize);
		} // public void AppendLine(String line)

		//
		// return the next line
		//
		public IntPtr NextLine
		{
			get
			{
				return LinePointer;
			}
		} // public IntPtr NextLine

		//
		// return whether the current position is at the EOF
		//
		public bool IsEOF()
		{
			if (LinePointer.ToInt64() == FilePointer.ToInt64() + FileSize)
				return true;
			else
				return false;
		} // public bool IsEOF()

		//
		// to insert a line at the current position
		//
		public unsafe void InsertLine(String line)
		{
			// Inserts at LinePointer and always appends CRLF. Pointers keep their offsets, so the
			// next ReadLine returns the inserted line.
			byte[] lineb;
			// String "\r\n" means staring on a new line
			if (this.IsUnicodeFile)
			{
				lineb = System.Text.Encoding.Unicode.GetBytes(line + "\r\n");
			}
			else
			{
				lineb = System.Text.Encoding.ASCII.GetBytes(line + "\r\n");
			}
			// These are captured before SetMemorySize changes FileSize and possibly the base
			// address.
			Int64 LineOffset = FileSize;
			Int64 OffsetPos = LinePointer.ToInt64() - FilePointer.ToInt64();
			Int64 CopyLen = FileSize - OffsetPos;

			// set the memory block
			SetMemorySize(lineb.Length);

			// move the data in the end
			// find the last byte
			byte *sp = (byte *)FilePointer.ToPointer() + LineOffset-1;
			// When earlier deletions left room within OriginalSize, no remap happens and the stale
			// bytes past the old logical end are overwritten.
			byte *dp = (byte *)FilePointer.ToPointer() + FileSize-1;

			// copy to the start pointer
			Int64 cnt = 0;
			// Copies backward because the destination overlaps and lies after the source. With
			// FileSize 100, offset 40 and 6 inserted bytes, bytes 40..99 move to 46..105.
			while (cnt < CopyLen)
			{
				// copy 1 byte
				*dp = *sp;
				cnt++;
				dp--; sp--;
			} // for (int j=0; cnt < ...)

			// write the data
			fixed (byte *ip = lineb)
			{
				// write the data to the empty block
				sp = (byte *)FilePointer.ToPointer() + OffsetPos;
				for (int i=0; i < lineb.Length; i++)
				{
					sp[i] = ip[i];
				} // for (int i=0; ...)
			}
		} // public void InsertLine(String line)

		//
		// find the previous none blank line (not no-length line)
		//
		public IntPtr FindPreviousNoneBlankLine(IntPtr startPtr)
		{
			// Returns the position just past the LF that ends the last line before startPtr
			// holding anything other than space, tab, CR or LF. If no such LF lies before
			// startPtr, it returns startPtr itself. For "xa\n\n\nb" with startPtr at 'b' (offset
			// 5), the result is offset 3.
			if (this.IsUnicodeFile)
				return FindPreviousNoneBlankLineW(startPtr);
			else
				return FindPreviousNoneBlankLineA(startPtr);
		} // public IntPtr FindPreviousNoneBlankLine(IntPtr startPtr)

		private unsafe IntPtr FindPreviousNoneBlankLineA(IntPtr startPtr)
		{
			byte *filestart = (byte *)FilePointer.ToPointer();
			byte *p1, p2;

			p1 = (byte *)startPtr.ToPointer();
			p2 = (byte *)startPtr.ToPointer();

			bool IsBlank = true;
			while (IsBlank)
			{
				p1 -= 1;
				// The first byte of the view is never examined; reaching it returns the view
				// start, which in a UTF-16 file is the byte order mark.
				if (p1 == filestart)
					return new IntPtr(filestart);

				byte x = *(p1);
				switch (x)
				{
					case tabA:
					case LineFeedA:
					case crA:
					case spaceA:
						break;
					default:		// vertical tab, form feed and any other character
						IsBlank = false;
						break;
				} // switch
			}

			while (true)
			{
				// Walks forward from the non-blank char to the end of its line.
				p1 ++;  // backward to forward character
				if (p1 == p2)
					return new IntPtr(p1);
				if (*p1 == LineFeedA)
				{
					return new IntPtr(p1+1);
				} // if linefeed
			}
		} // private unsafe IntPtr FindPreviousNoneBlankLineA(IntPtr startPtr)

		private unsafe IntPtr FindPreviousNoneBlankLineW(IntPtr startPtr)
		{
			char *filestart = (char *)FilePointer.ToPointer();
			char *p1, p2;

			p1 = (char *)startPtr.ToPointer();
			p2 = (char *)startPtr.ToPointer();

			bool IsBlank = true;
			while (IsBlank)
			{
				p1 -= 1;
				if (p1 == filestart)
					return new IntPtr(filestart);

				char x = *(p1);
				switch (x)
				{
					case tabW:
					case LineFeedW:
					case crW:
					case spaceW:
						break;
					default:		// vertical tab, form feed and any other character
						IsBlank = false;
						break;
				} // switch
			}

			while (true)
			{
				p1 ++;  // backward to forward character
				if (p1 == p2)
					return new IntPtr(p1);
				if (*p1 == LineFeedW)
				{
					return new IntPtr(p1+1);
				} // if linefeed
			}
		} // private unsafe IntPtr FindPreviousNoneBlankLineW(IntPtr startPtr)

	} // internal class MemoryFile

	#endregion

}
