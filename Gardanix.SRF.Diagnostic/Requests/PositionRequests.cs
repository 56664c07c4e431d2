namespace Gardanix.SRF.Diagnostic.Requests
{
	/// <summary>
	/// Reads the teach-in record in one slot.
	/// </summary>
	public class TeachDataReadRequest : Request, IReadRequest
	{
		public TeachDataReadRequest() : base(Command.TeachDataRead) { }

		public byte Position { get; set; }

		protected override byte[] GetContent() => new[] { Position };
	}

	/// <summary>
	/// Reads the error record in one slot, or on chunked devices the four records of one chunk.
	/// </summary>
	public class ErrorDataReadRequest : Request, IReadRequest
	{
		public ErrorDataReadRequest() : base(Command.ErrorDataRead) { }

		public ushort Position { get; set; }

		protected override byte[] GetContent() => new[] { (byte)(Position >> 8), (byte)Position };
	}
}
