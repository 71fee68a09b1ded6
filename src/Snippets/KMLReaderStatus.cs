namespace Snippets
{
	/// <summary>
	/// Outcome of KMLReader.readHeader. Callers of different library versions spell the same
	/// outcome differently, so the names of one outcome share one value.
	/// </summary>
	public enum KMLReaderStatus
	{
		Ok = 0,
		OK = Ok,
		Consumed = Ok,
		TAG_FOUND = Ok,

		Eof = 1,
		ENDFILE = Eof,
		EndOfFile = Eof,

		Error = 2
	}
}
