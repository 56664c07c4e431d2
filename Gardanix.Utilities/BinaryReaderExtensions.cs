using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Extensions for <see cref="BinaryReader"/>.
	/// </summary>
	public static class BinaryReaderExtensions
	{
		/// <summary>
		/// Reads one <typeparamref name="T"/>; throws <see cref="EndOfStreamException"/> if the stream ends early.
		/// </summary>
		public static async Task<T> ReadStructAsync<T>(this BinaryReader reader)
			where T : struct
		{
			var bytes = new byte[Marshal.SizeOf<T>()];
			int offset = 0;
			while (offset < bytes.Length)
			{
				int count = await reader.BaseStream.ReadAsync(bytes, offset, bytes.Length - offset).ConfigureAwait(false);
				if (count == 0)
					throw new EndOfStreamException();
				offset += count;
			}

			GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			try
			{
				return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
			}
			finally
			{
				handle.Free();
			}
		}
	}
}
