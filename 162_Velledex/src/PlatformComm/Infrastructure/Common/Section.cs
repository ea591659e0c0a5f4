/*
 * Manages a named shared-memory section. Create makes a new one of a given size, Open attaches to
 * an existing one, and both map a view of the whole object, whose address Address returns. The
 * name gets a Global\ prefix on the desktop and a Local\ prefix on Windows CE. Disposal unmaps the
 * view first and then closes the mapping handle.
 */
using System;
using System.ComponentModel;

using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Common
{
	public class Section : DisposableResourceBase
	{
        public const string PlatCommServiceId = "0005D4DF-695D-0777-BD0D-967C4D8B6976";
	    private readonly string _name;
		private int _size;
		private IntPtr _hMapping;
		private IntPtr _hView;
	    /// <summary>
	    /// This field is filled on the first read of UseGlobalNamespace; null means the value has
	    /// not been computed yet.
	    /// </summary>
	    private static bool? _useGlobalNamespace;

        public static Section Create(string name, int size)
		{
			var section = new Section(name);
			section.Create(size);
			return section;
		}

		public static Section Open(string name, int expectedSize)
		{
			var section = new Section(name);
			section.Open(expectedSize);
			return section;
		}

		/// <summary>
		/// The constructor is private, so instances come only from Create or Open. A null or empty
		/// name throws ArgumentException before anything is mapped.
		/// </summary>
		private Section(string name)
		{
			if (String.IsNullOrEmpty(name))
				throw new ArgumentException("The name cannot be empty", "name");
			_name = name;
		    Sync.FinishInitialization();
		}

		public string Name { get { return Sync.ExecuteEnsuringNotDisposed(() => _name); } }
		public int Size { get { return Sync.ExecuteEnsuringNotDisposed(() => _size); } }
		public IntPtr Address { get { return Sync.ExecuteEnsuringNotDisposed(() => _hView); } }
		/// <summary>
		/// For a name of "Feed" this yields Global\Feed on the desktop and Local\Feed on Windows
		/// CE.
		/// </summary>
		private string GlobalName { get { return UseGlobalNamespace ? Sync.ExecuteEnsuringNotDisposed(() => String.Format(@"Global\{0}", _name)) : Sync.ExecuteEnsuringNotDisposed(() => String.Format(@"Local\{0}", _name)); } }
        public static bool UseGlobalNamespace
	    {
	        get { return !_useGlobalNamespace.HasValue ? (_useGlobalNamespace = System.Environment.OSVersion.Platform != PlatformID.WinCE).Value : _useGlobalNamespace.Value; }
	    }

		public override string ToString()
		{
			return String.Format("SECTION: {0}; SIZE: 0x{1:X}", _name, _size);
		}

		protected override void HandleDisposing()
		{
			Native.UnmapViewOfFile(_hView);
			Native.CloseHandle(_hMapping);
		}

		private void Create(int size)
		{
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				// A handle of -1 requests a mapping backed by the paging file. The size goes in
				// the low-order argument with 0 as the high-order one, so it is limited to the int
				// range.
				_hMapping = Native.CreateFileMapping(new IntPtr(-1), IntPtr.Zero, 4, 0, size, GlobalName);
			}
			else
			{
				// using frees the unmanaged attribute block as soon as the mapping call returns.
				using (var securityAttributes = new ManagedSecurityAttributes())
				{
					_hMapping = Native.CreateFileMapping(new IntPtr(-1), securityAttributes.Pointer, 4, 0, size, GlobalName);
				}
			}

			if (_hMapping == IntPtr.Zero)
			{
				var message = String.Format("Couldn't create file mapping. Requested name: '{0}', requested size: {1}", GlobalName, size);
				throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error(), message);
			}

			CreateView();
			_size = size;
			ValidateView();
		}

		private void Open(int expectedSize)
		{
            // Windows CE has no OpenFileMapping binding, so the object with the same name is
            // obtained through CreateFileMapping with size 0.
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
                _hMapping = Native.CreateFileMapping(new IntPtr(-1), IntPtr.Zero, 4, 0, 0, GlobalName);
            else
                _hMapping = Native.OpenFileMapping(6, false, GlobalName);
			if (_hMapping == IntPtr.Zero)
			{
				var message = String.Format("Couldn't open file mapping. Requested name: '{0}'", GlobalName);
				throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error(), message);
			}

			CreateView();
			// Size reports expectedSize as given; the region is not measured here.
			_size = expectedSize;
			ValidateView();
		}

		private void CreateView()
		{
			// Offset 0 and length 0 map the whole object from its start.
			_hView = Native.MapViewOfFile(_hMapping, 6, 0 /* hi */, 0 /* lo */, 0 /* all*/);
			if (_hView == IntPtr.Zero)
				throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error(), "Couldn't create a view");
		}

		private void ValidateView()
		{
		}
	}
}
