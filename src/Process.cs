/*
 * Lists running processes from a native toolhelp snapshot and can end one by its ID. GetProcesses
 * takes the snapshot and hands one byte buffer, laid out by the nested PROCESSENTRY32 class, to
 * Process32First and then Process32Next. After each call it decodes the filled buffer and copies
 * the PID, name, thread count and base address into a new Process. The snapshot is closed in a
 * finally block whether or not the walk succeeds. Kill opens the process by its stored ID with
 * terminate access and ends it with exit code 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace changeScreen_conf
{
	/// <summary>
	/// For enumerating and terminating processes
	/// </summary>
	public class Process
	{
		#region Public functions

		/// <summary>
		/// Enumerates the currently running processes
		/// </summary>
		/// <returns>An array of processes</returns>
		public static Process[] GetProcesses()
		{
			// create snapshot
            System.Collections.ArrayList processes = new System.Collections.ArrayList();
			IntPtr hSnapshot = CreateToolhelp32Snapshot(TH32CS_SNAPNOHEAPS | TH32CS_SNAPPROCESS, 0);
			// Zero and negative handle values are both treated as failure, so no snapshot is
			// walked or closed in that case.
			if((int)hSnapshot <= 0)
			{
				throw new Exception("Unable to get processes!");
			}
			try
			{
				// get all processes
				PROCESSENTRY32 pe32 = new PROCESSENTRY32();
				byte[] aData = pe32.ToByteArray();
				// Both native calls overwrite aData in place, and any return value other than 1
				// ends the loop, including the normal end of the list.
				for(int success = Process32First(hSnapshot, aData);success == 1;success = Process32Next(hSnapshot,aData))
				{
					pe32 = new PROCESSENTRY32 (aData);
					// The 32-bit native fields are narrowed to int here, and the PID travels
					// through int to build the IntPtr.
					Process process = new Process (new IntPtr((int)pe32.PID), pe32.Name, (int)pe32.ThreadCount, (int)pe32.BaseAddress);
					processes.Add(process);
				}
			}
			catch (Exception x)
			{
				// Only the message is kept in the new exception; the finally block still closes
				// the snapshot first.
				throw new Exception("Exception: " + x.Message);
			}
			finally
			{
				// close snapshot
				CloseToolhelp32Snapshot(hSnapshot);
			}
			
			// The result is empty, not null, if the walk yields no entries.
			return (Process[])processes.ToArray(typeof(Process));
		}

		/// <summary>
		/// Terminates the process.
		/// </summary>
		public void Kill()
		{
			// The process is looked up by the ID captured at enumeration time, so it may have
			// exited or been replaced since then.
			IntPtr hProcess = OpenProcess(PROCESS_TERMINATE ,false, (int)processId);
			// OpenProcess returns zero on failure.
			if(hProcess != IntPtr.Zero)
			{
				TerminateProcess(hProcess, 0);
				// The handle from OpenProcess is closed only after the terminate call has been
				// made.
				CloseHandle(hProcess);
			}			
		}

		/// <summary>
		/// For debugging purposes
		/// </summary>
		/// <returns>Returns the process name</returns>
		public override string ToString()
		{
			return processName;
		}

		/// <summary>
		/// Gets the base address of the process
		/// </summary>
		public int BaseAddress
		{
			get {return baseAddress;}
		}

		/// <summary>
		/// Gets the thread count of the process
		/// </summary>
		public int ThreadCount
		{
			get {return threadCount;}
		}

        /// <summary>
        /// Gets the process ID
        /// </summary>
        public IntPtr ProcessId
        {
            get { return processId; }
        }

        /// <summary>
        /// Gets the process name
        /// </summary>
        public string ProcessName
        {
            get { return processName; }
        }

		#endregion

		#region Private classes & constructor

		/// <summary>
		/// This structure describes an entry from a list of the processes residing in the system
		/// address space when a snapshot was taken.
		/// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/toolhelp/base/processentry32.asp
		/// </summary>
		private class PROCESSENTRY32
		{
			/// <summary>
			/// Offsets follow each other in 4-byte steps: 0, 4, 8 and so on up to dwFlags at 32.
			/// ExeFile starts at 36 and spans 260 two-byte chars (520 bytes), so MemoryBase is at
			/// 556, AccessKey at 560 and Size is 564.
			/// </summary>
			private const int SizeOffset                = 0;
			private const int UsageOffset               = SizeOffset + sizeof(uint);
			private const int ProcessIDOffset           = UsageOffset + sizeof(uint);
			private const int DefaultHeapIDOffset       = ProcessIDOffset + sizeof(uint);
			private const int ModuleIDOffset            = DefaultHeapIDOffset + sizeof(uint);
			private const int ThreadsOffset             = ModuleIDOffset + sizeof(uint);
			private const int ParentProcessIDOffset     = ThreadsOffset + sizeof(uint);
			private const int PriClassBaseOffset        = ParentProcessIDOffset + sizeof(uint);
			private const int dwFlagsOffset             = PriClassBaseOffset + sizeof(uint);
			private const int ExeFileOffset             = dwFlagsOffset + sizeof(uint);
			private const int MemoryBaseOffset          = ExeFileOffset + (sizeof(char) * MAX_PATH);
			private const int AccessKeyOffset           = MemoryBaseOffset + sizeof(uint);
			private const int Size                      = AccessKeyOffset + sizeof(uint);
			private const int MAX_PATH                  = 260;

			public uint dwSize;
			public uint cntUsage;
			public uint th32ProcessID;
			public uint th32DefaultHeapID;
			public uint th32ModuleID;
			public uint cntThreads;
			public uint th32ParentProcessID;
			public long pcPriClassBase;
			public uint dwFlags;
			public string szExeFile;
			public uint th32MemoryBase;
			public uint th32AccessKey;

			public PROCESSENTRY32()
			{
			}

			/// <summary>
			/// Decodes a buffer already filled by Process32First or Process32Next, reading each
			/// field at its fixed offset.
			/// </summary>
			public PROCESSENTRY32(byte[] aData)
			{
				dwSize = GetUInt(aData, SizeOffset);
				cntUsage = GetUInt(aData, UsageOffset);
				th32ProcessID = GetUInt(aData, ProcessIDOffset);
				th32DefaultHeapID = GetUInt(aData, DefaultHeapIDOffset);
				th32ModuleID = GetUInt(aData, ModuleIDOffset);
				cntThreads = GetUInt(aData, ThreadsOffset);
				th32ParentProcessID = GetUInt(aData, ParentProcessIDOffset);
				// Only 4 bytes are read here even though the field is a long.
				pcPriClassBase = GetUInt(aData, PriClassBaseOffset);
				dwFlags = GetUInt(aData, dwFlagsOffset);
				// The string covers the whole 520-byte name area, including the NUL padding; Name
				// trims it.
				szExeFile = GetString(aData, ExeFileOffset, MAX_PATH);
				th32MemoryBase = GetUInt(aData, MemoryBaseOffset);
				th32AccessKey = GetUInt(aData, AccessKeyOffset);
			}

			/// <summary>
			/// BitConverter reads the bytes in the machine's own byte order.
			/// </summary>
			private static uint GetUInt(byte[] aData, int Offset)
			{
				return BitConverter.ToUInt32(aData, Offset);
			}

			private static void SetUInt(byte[] aData, int Offset, int Value)
			{
				byte[] aValue = BitConverter.GetBytes(Value);
				System.Buffer.BlockCopy(aValue, 0, aData, Offset, aValue.Length);
			}

			private static ushort GetUShort(byte[] aData, int Offset)
			{
				return BitConverter.ToUInt16(aData, Offset);
			}

			private static void SetUShort(byte[] aData, int Offset, int Value)
			{
				byte[] aValue = BitConverter.GetBytes((short)Value);
				System.Buffer.BlockCopy(aValue, 0, aData, Offset, aValue.Length);
			}

			private static string GetString(byte[] aData, int Offset, int Length)
			{
                // Length is given in characters, two bytes each.
                return Encoding.Unicode.GetString(aData, Offset, Length * sizeof(char));
			}

			private static void SetString(byte[] aData, int Offset, string Value)
			{
				// Writes one byte per character, unlike GetString, which reads two.
				byte[] aValue = Encoding.ASCII.GetBytes(Value);
				System.Buffer.BlockCopy(aValue, 0, aData, Offset, aValue.Length);
			}

			public byte[] ToByteArray()
			{
				// The new array is zero-filled. Only the 564 size value is written, at offset 0,
				// before the buffer is handed to Process32First.
				byte[] aData = new byte[Size];
				SetUInt(aData, SizeOffset, Size);
				return aData;
			}

			public string Name
			{
				// Cuts the name at its first NUL. For example, "app.exe" followed by padding NULs
				// yields "app.exe".
				get { return szExeFile.Substring(0, szExeFile.IndexOf((char)0x00));}
			}

			public ulong PID
			{
				get { return th32ProcessID;}
			}

			public ulong BaseAddress
			{
				get { return th32MemoryBase;}
			}

			public ulong ThreadCount
			{
				get { return cntThreads;}
			}
		}

		/// <summary>
		/// Leaves the name null and the ID and counts at zero; only the private constructor fills
		/// them.
		/// </summary>
		public Process()
		{
		}

		/// <summary>
		/// Hidden constructor
		/// </summary>
        private Process(IntPtr processId, string processName, int threadCount, int baseAddress)
		{
			this.processId = processId;
			this.processName = processName;
			this.threadCount = threadCount;
			this.baseAddress = baseAddress;
		}
		#endregion

		#region Private members
		private string processName;
        private IntPtr processId;
		private int threadCount;
		private int baseAddress;
		#endregion

		#region Native code to call toolhelp32

		// consts
		private const int TH32CS_SNAPNOHEAPS        = 0x40000000;
		/// <summary>
		/// Combined with TH32CS_SNAPNOHEAPS, the flags passed to CreateToolhelp32Snapshot are
		/// 0x40000002.
		/// </summary>
		private const int TH32CS_SNAPPROCESS        = 0x00000002;
		private const int PROCESS_TERMINATE         = 0x0001;

		// enum process
		[DllImport("toolhelp.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern IntPtr CreateToolhelp32Snapshot(UInt32 flags, UInt32 processid);
		[DllImport("toolhelp.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern int CloseToolhelp32Snapshot(IntPtr handle);
		/// <summary>
		/// The byte array is blittable, so it is pinned and passed by reference. The entry the
		/// native code writes therefore shows up directly in aData.
		/// </summary>
		[DllImport("toolhelp.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern int Process32First(IntPtr handle, byte[] pe);
		[DllImport("toolhelp.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern int Process32Next(IntPtr handle, byte[] pe);

		// terminate process
		[DllImport("coredll.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern IntPtr OpenProcess(int flags, bool fInherit, int PID);
		[DllImport("coredll.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool TerminateProcess(IntPtr hProcess, uint ExitCode);
		[DllImport("coredll.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool CloseHandle(IntPtr handle);
		#endregion
	}
}
